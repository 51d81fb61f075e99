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
				int start = (int)pageParams["startIndex"], count = Math.Min((int)pageParams["maxItems"], total - start);
				startIndexes.Add(start);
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
			await Assert.ThrowsAnyAsync<OperationCanceledException>(() => views.FetchNextPage(CancellationToken.None));
			Assert.Equal(new[] { 0, 100 }, startIndexes);
			Assert.Equal(101, views.Count);
			Assert.Equal("v100", views[100].Name);
			Assert.StartsWith("https://reports.example.com/t/finance/views/Book/v100?", ((Sheet)views[100]).ViewUrl);
		}

		[Fact]
		public async Task EmptyListIsOneLastPage()
		{
			var views = Views(0);
			Assert.Equal(0, await views.FetchNextPage(CancellationToken.None));
			Assert.False(views.HasMorePages);
			Assert.Equal(0, views.Count);
			Assert.Single(startIndexes);
		}
	}
}
