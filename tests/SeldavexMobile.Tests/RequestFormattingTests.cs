/*
 * Checks the JSON bodies that the request formatter builds for the vizportal API. Format sends
 * each message through a formatter for site finance on an https server with empty auth. AssertPost
 * parses the body and compares it with the expected JSON by deep equality. Key order and
 * whitespace therefore do not matter, and the single-quoted expected text parses.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Domain;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	public class RequestFormattingTests
	{
		static HttpRequestMessage Format(IRequestMessage message) =>
			message.Accept(RequestFormatterFactoryHelper.CreateRequestFormatterFactory(new ServerUri("reports.example.com"), new AuthInfo())("finance")).RequestMessage;

		static void AssertPost(HttpRequestMessage request, string method, string expectedBody)
		{
			Assert.Equal(HttpMethod.Post, request.Method);
			Assert.Equal("application/json", request.Content.Headers.ContentType.MediaType);
			Assert.Equal("https://reports.example.com/vizportal/api/web/v1/" + method, request.RequestUri.AbsoluteUri);
			var body = JObject.Parse(request.Content.ReadAsStringAsync().Result);
			Assert.True(JToken.DeepEquals(JObject.Parse(expectedBody), body), body.ToString());
		}

		[Fact]
		public void ViewsPageCarriesSetFilterQueryOrderAndOffset()
		{
			var query = new Query("rev", new FilterExpression[] {
				new StringPropertyFilterExpression(FieldIdentifier.Name, "Sales"),
				new StringPropertyFilterExpression(FieldIdentifier.OwnerName, "dropped"),
				new StringPropertyFilterExpression(FieldIdentifier.Tag, "q1") },
				new[] { new SortField(FieldIdentifier.Modified, SortDirection.Descending), new SortField(FieldIdentifier.Format) });
			// Page 3 at 100 items starts at 200. The Favorites set becomes the first clause,
			// isFavorite, and the query text becomes a matches clause. The owner-name filter is
			// not sent, and only the first sort field reaches order.
			AssertPost(Format(new ViewsRequestMessage(3, SheetItemSet.Favorites, query)), "getViews",
				@"{'method':'getViews','params':{
					'filter':{'operator':'and','clauses':[
						{'operator':'eq','field':'isFavorite','value':true},
						{'operator':'matches','value':'rev'},
						{'operator':'eq','field':'name','value':'Sales'},
						{'operator':'has','field':'tags','value':'q1'}]},
					'order':[{'field':'updatedAt','ascending':false}],
					'page':{'startIndex':200,'maxItems':100}}}");
		}

		[Fact]
		public void ChildViewsOfWorkbookDropTheItemSet()
		{
			// A workbook's child views do not send the Recents set. The query supplies the
			// workbookId clause and ascending index order.
			var query = SheetItemQueryHelper.GetQueryForChildSheets(new Workbook(new Sheet[0]) { Id = "42" });
			AssertPost(Format(new ViewsRequestMessage(1, SheetItemSet.Recents, query)), "getViews",
				@"{'method':'getViews','params':{
					'filter':{'operator':'and','clauses':[{'operator':'eq','field':'workbookId','value':'42'}]},
					'order':[{'field':'index','ascending':true}],
					'page':{'startIndex':0,'maxItems':100}}}");
		}

		[Fact]
		public void WorkbooksPageWithoutQuerySendsOnlyPage()
		{
			// Page 2 starts at 100. With no query, params hold only the page.
			AssertPost(Format(new WorkbooksRequestMessage(2, SheetItemSet.All)), "getWorkbooks",
				"{'method':'getWorkbooks','params':{'page':{'startIndex':100,'maxItems':100}}}");
		}

		[Fact]
		public void LoginSendsHexCipherKeyIdAndEscapedUserName()
		{
			const string user = "CORP\\ann \"a\"";
			// The password bytes are sent as lowercase hex, keeping the 0 of 0a and the trailing
			// 00. The expected username is escaped by the same JSON library, so the backslash and
			// quotes match.
			AssertPost(Format(new LoginRequestMessage(user, new byte[] { 0x0a, 0xff, 0x00 }, "key-7")), "login",
				"{'method':'login','params':{'encryptedPassword':'0aff00','keyId':'key-7','username':" + Newtonsoft.Json.JsonConvert.ToString(user) + "}}");
		}
	}
}
