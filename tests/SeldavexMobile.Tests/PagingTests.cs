/*
 * Runs the app's paged collection fetchers against in-memory pages to check paging, and merging
 * from two sources. Views builds each request with the app's formatter, reads startIndex and
 * maxItems back from the JSON body, and answers with a JSON page that the app's own reader parses.
 * Page sizes and offsets therefore come from the app, not from the test. startIndexes is an
 * instance field, and xUnit creates an instance per test, so each test sees only its own requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	public class PagingTests
	{
		readonly List<int> startIndexes = new List<int>();

		// Sends each views request through the app's formatter and reader to a server holding `total` views.
		IPagedCollection<ISheetItem> Views(int total) =>
			SheetItemFetchingStrategyHelper.CreatePagedCollectionFetcher(async (query, page, ct) =>
			{
				var pair = new ViewsRequestMessage(page, SheetItemSet.All, query).Accept(
					RequestFormatterFactoryHelper.CreateRequestFormatterFactory(new ServerUri("reports.example.com"), new AuthInfo())("finance"));
				var pageParams = JObject.Parse(await pair.RequestMessage.Content.ReadAsStringAsync())["params"]["page"];
				// count is clamped to what remains. With 101 views and 100 per page, the second
				// request starts at 100 and gets 1.
				int start = (int)pageParams["startIndex"], count = Math.Min((int)pageParams["maxItems"], total - start);
				startIndexes.Add(start);
				// A total of zero sends views as null rather than an empty array, so the
				// empty-list test covers a missing list.
				var views = total == 0 ? null : Enumerable.Range(start, count).Select(i => new JObject(
					new JProperty("name", "v" + i), new JProperty("id", i.ToString()), new JProperty("path", "Book/v" + i), new JProperty("index", i),
					new JProperty("tags", new JArray()), new JProperty("updatedAt", "2026-01-02T03:04:05Z"), new JProperty("workbookId", "7"), new JProperty("thumbnailUrl", "/t.png")));
				var body = new JObject(new JProperty("result", new JObject(new JProperty("totalCount", total),
					new JProperty("moreItems", start + count < total), new JProperty("views", views == null ? null : new JArray(views)))));
				var response = new HttpResponseMessage(System.Net.HttpStatusCode.OK) { RequestMessage = pair.RequestMessage, Content = new StringContent(body.ToString()) };
				return (ItemPage<Sheet>)await pair.ResponseReader.ProcessResponse(response);
			})(null);

		[Fact]
		public async Task PagesAreFetchedInTurnUntilTheTotalIsReached()
		{
			var views = Views(101);
			Assert.Equal(100, await views.FetchNextPage(CancellationToken.None));
			Assert.True(views.HasMorePages);
			Assert.Equal(1, await views.FetchNextPage(CancellationToken.None));
			Assert.False(views.HasMorePages);
			// Fetching past the last page throws a cancellation exception, and no third request is
			// sent, as startIndexes shows.
			await Assert.ThrowsAnyAsync<OperationCanceledException>(() => views.FetchNextPage(CancellationToken.None));
			Assert.Equal(new[] { 0, 100 }, startIndexes);
			Assert.Equal(101, views.Count);
			Assert.Equal("v100", views[100].Name);
			// The view url is built from the formatter's https server, site and view path.
			Assert.StartsWith("https://reports.example.com/t/finance/views/Book/v100?", ((Sheet)views[100]).ViewUrl);
		}

		// Views and workbooks come from two paged sources and are merged by name, page by page; a type filter asks one source.
		[Fact]
		public async Task ViewsAndWorkbooksMergeByNameAcrossPagesAndATypeFilterAsksOneSource()
		{
			var asked = new List<string>();
			ItemPage<T> Page<T>(string kind, int page, int total, Func<int, T> make)
			{
				asked.Add(kind + page);
				// Items are numbered across pages, so page 2 of 150 views holds items 100 to 149.
				// Math.Max keeps the count at zero once the total is passed.
				var items = Enumerable.Range((page - 1) * 100, Math.Max(0, Math.Min(100, total - (page - 1) * 100))).Select(make).ToList();
				return new ItemPage<T>(total, 100, page, items);
			}
			var fetch = SheetItemFetchingStrategyHelper.CreateMergedPagedCollectionFetcher(
				(q, page, ct) => Task.FromResult(Page("views", page, 150, i => new Sheet { Name = "s" + i.ToString("000") })),
				(q, page, ct) => Task.FromResult(Page("workbooks", page, 2, i => new Workbook(new Sheet[0]) { Name = i == 0 ? "a" : "t" })));

			var merged = fetch(null);
			Assert.Equal(100, await merged.FetchNextPage(CancellationToken.None));
			// Workbook "a" sorts ahead of every view, so it lands first in the merged list.
			Assert.Equal(new[] { "a", "s000" }, new[] { merged[0].Name, merged[1].Name });
			Assert.True(merged.HasMorePages);
			// The first merged page holds 100 of 152 items. The second holds the other 52,
			// including workbook "t", which sorts after s149.
			Assert.Equal(52, await merged.FetchNextPage(CancellationToken.None));
			Assert.Equal(new[] { "s149", "t" }, new[] { merged[150].Name, merged[151].Name });
			Assert.False(merged.HasMorePages);
			// The workbooks total of 2 fits in page 1, so workbooks page 2 is never requested.
			Assert.Equal(new[] { "views1", "workbooks1", "views2" }, asked.Distinct());

			asked.Clear();
			var workbooks = fetch(new Query(null, new FilterExpression[] { new SheetItemTypeFilterExpression(SheetItemType.Workbook) }, new SortField[0]));
			Assert.Equal(2, await workbooks.FetchNextPage(CancellationToken.None));
			// With a workbook type filter, only the workbooks source is asked.
			Assert.Equal(new[] { "workbooks1" }, asked);
		}

		[Fact]
		public async Task EmptyListIsOneLastPage()
		{
			var views = Views(0);
			Assert.Equal(0, await views.FetchNextPage(CancellationToken.None));
			Assert.False(views.HasMorePages);
			Assert.Equal(0, views.Count);
			// Exactly one request is sent for an empty list.
			Assert.Single(startIndexes);
		}
	}
}
