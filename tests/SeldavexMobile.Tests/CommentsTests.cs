/*
 * Runs the comments screen of the Overview view on the device. The first fact seeds 100 older
 * comments into the server's store and switches on mentions and delete through the app's
 * preferences file before the app starts. It then walks through the snapshot, paging, posting,
 * deleting and mention steps, checking each named screen dump, the server's recorded calls and its
 * stored comments. The second fact flips the server's commentingAllowed setting between device
 * steps, so one post fails and its retry succeeds.
 */
using System;
using System.IO;
using System.Linq;
using StandIn.Server.Model;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	// Comments on the view Overview, opened from the interactive view's menu by ann (mentions and delete switched on in
	// the settings); the server holds 100 more, older comments, so a second page is there to load.
	[Collection("app")]
	public class CommentsTests
	{
		[Fact]
		public void CommentsListPageOlderPostMentionDeleteAndShowSnapshot()
		{
			using var app = new AppRun();
			var store = app.Server.Store;
			// The store is filled under its lock so the server never reads the list while it
			// changes.
			lock (store)
			{
				var overview = store.Views.First(v => v.Path == "Superstore/Overview");
				var dave = store.UserNamed("dave");
				// Ids from 1000 up stay apart from the loaded comments, which are numbered from 1
				// as they were read, and none of these is marked as a snapshot.
				for (int i = 0; i < 100; i++)
					store.Comments.Add(new Comment { Id = 1000 + i, On = overview, Author = dave, CreatedAt = new DateTime(2025, 1, 1).AddHours(i), Text = "Old " + i });
			}
			// The folder has to exist first, since File.WriteAllText does not create it.
			Directory.CreateDirectory(Path.Combine(app.DataDir, "shared_prefs"));
			File.WriteAllText(Path.Combine(app.DataDir, "shared_prefs", "com.seldavex.mobile_preferences.json"), "{\"uiCommentingMentions\":true,\"uiCommentingDelete\":true}");

			// In order: open the second sheet and its interactive view, open comments, view a
			// snapshot and go back, refresh to load older comments, post, long-press and delete,
			// then type a mention and clear the box.
			var run = app.Device(
				"type sign_in_choose_server_fragment_server_name http://" + app.Address, "tap sign_in_choose_server_fragment_connect", "wait 3000",
				"type sign_in_local_auth_fragment_username ann", "type show_hide_password_edit_text ann-pass", "tap sign_in_local_auth_fragment_sign_in", "wait 3000",
				"item viewCollectionViewSheetNavigatorId 1", "wait 2000", "tap preview_image_fragment_image_view", "wait 2500",
				"menu action_custom_overflow_menu", "tap action_comments", "wait 2000", "screen",
				"tap comment_item_viz_snapshot_thumbnail", "wait 1500", "screen Snapshot", "back",
				"refresh comments_fragment_swipe_refresh_layout", "wait 2000", "screen Older",
				"type comments_fragment_new_comment Hello from ann", "tap comments_fragment_post", "wait 1500", "screen Posted",
				"longitem comments_fragment_message_list 103", "dialog Delete", "wait 1500", "screen Deleted",
				"type comments_fragment_new_comment Hi @ca", "wait 1500", "screen Mention",
				"type comments_fragment_new_comment", "tap comments_fragment_post");

			// The first page holds 100 comments, and its last row, the newest, sits just above the
			// new-comment box.
			Assert.Contains("comments_fragment_message_list RecyclerView items:100", run.Of("screen"));
			Assert.Matches("comment_item_author TextView \"Ada Admin\"\\s+comment_item_time TextView \"Dec 2\"\\s+comment_item_comment TextView \"Thanks both.\"\\s+comments_fragment_new_comment", run.Of("screen"));
			Assert.Matches("comments_snapshot_fragment_webview WebView url:file:.*\\.png", run.Of("screen Snapshot"));
			// Loading older comments raises the list to 103 rows; after the post it holds 104, so
			// the long-press on row 103 lands on the comment just posted.
			Assert.Contains("items:103", run.Of("screen Older"));
			Assert.Contains("user_item_display_name TextView \"Carol Diaz\"", run.Of("screen Mention"));
			// With the box cleared, the post button is disabled.
			Assert.Contains("comments_fragment_post is disabled", run.Of("tap comments_fragment_post"));
			Assert.Contains("\"Hello from ann\"", run.Of("screen Posted"));
			lock (store)
			{
				Assert.Contains(app.Server.Calls, c => c.StartsWith("newCreateComment") && c.Contains("Hello from ann"));
				Assert.Contains(app.Server.Calls, c => c.StartsWith("newDeleteComment"));
				// The server received both the create and the delete, and the posted comment no
				// longer exists in its store.
				Assert.DoesNotContain(store.Comments, c => c.Text == "Hello from ann");
			}
			Assert.DoesNotContain("Hello from ann", run.Of("screen Deleted"));
		}

		[Fact]
		public void CommentThatFailsToPostIsRetriedFromItsMenu()
		{
			using var app = new AppRun();
			// This JObject is the server's own settings, so the two Action steps change what the
			// server answers while the app runs.
			var settings = (Newtonsoft.Json.Linq.JObject)app.Server.Store.Settings["enrollDevice"];
			var text = new Transcript(InteractiveTests.Live(app, "item viewCollectionViewSheetNavigatorId 1", "wait 2000", "tap preview_image_fragment_image_view", "wait 2500",
				"menu action_custom_overflow_menu", "tap action_comments", "wait 2000", (Action)(() => settings["commentingAllowed"] = false),
				"type comments_fragment_new_comment Try again", "tap comments_fragment_post", "wait 1500", "screen Failed", (Action)(() => settings["commentingAllowed"] = true),
				"tap comment_item_tap_to_retry_button", "wait 500", "screen Menu", "dialog Retry", "wait 1500", "screen Posted"));

			// The failed comment is listed with a retry button above its text.
			Assert.Matches("comment_item_tap_to_retry_button Button[^\\n]*\\n\\s+comment_item_comment TextView \"Try again\"", text.Of("screen Failed"));
			Assert.Contains("popup: \"Retry\", \"Delete\"", text.Of("screen Menu"));
			// After the retry the comment shows a fresh time, and the store holds it exactly once,
			// so the failed attempt stored nothing.
			Assert.Matches("comment_item_time TextView \"0 minutes ago\"\\s+comment_item_comment TextView \"Try again\"", text.Of("screen Posted"));
			lock (app.Server.Store)
				Assert.Single(app.Server.Store.Comments, c => c.Text == "Try again");
		}
	}
}
