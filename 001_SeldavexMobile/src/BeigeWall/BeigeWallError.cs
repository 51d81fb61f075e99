/*
 * Turns web view exceptions into a title, message and optional action for an error screen. The
 * mapper dispatches on the runtime exception type to one of three builders and falls back to an
 * empty error for any other type. Page-load failures are further split by the WebView client error
 * code, and only some of them offer a reload action with a refresh button label.
 */
namespace Seldavex.Mobile.BeigeWall
{
	public class BeigeWallError
	{
		public string Title { get; set; }

		public string Message { get; set; }

		public BeigeWallErrorActionType ActionType { get; set; }

		public string ActionText { get; set; }

		/// <summary>
		/// Yields empty strings and no action; FromWebViewException returns this for unrecognised
		/// exception types.
		/// </summary>
		public BeigeWallError() : this(title: null, message: null, actionType: BeigeWallErrorActionType.None, actionText: null)
		{

		}

		/// <summary>
		/// Null text arguments become string.Empty, so views can assign Title, Message and
		/// ActionText without null checks.
		/// </summary>
		public BeigeWallError(string title, string message, BeigeWallErrorActionType actionType, string actionText)
		{
			Title = title ?? string.Empty;
			Message = message ?? string.Empty;
			ActionType = actionType;
			ActionText = actionText ?? string.Empty;
		}
	}

	public static class BeigeWallErrorMapper
	{
		/// <summary>
		/// The type tests run in the order page-load, SSL, HTTP, and the first match wins; a null
		/// exception fails every test and yields the empty default error.
		/// </summary>
		public static BeigeWallError FromWebViewException(WebViewException exception)
		{
			if (exception is PageLoadFailException)
			{
				return FromPageLoadFailException(exception as PageLoadFailException);
			}

			if (exception is SslErrorException)
			{
				return FromSslErrorException(exception as SslErrorException);
			}

			if (exception is HttpErrorException)
			{
				return FromHttpErrorException(exception as HttpErrorException);
			}

			return new BeigeWallError();
		}

		public static BeigeWallError FromPageLoadFailException(PageLoadFailException exception)
		{
			var clientError = exception.ClientError;

			// Bad URL and unsupported scheme report a malformed server name with no action.
			// Timeout, connect, host lookup and unlisted codes offer ReloadView with the refresh
			// label. Both authentication codes show only the bad-credentials title.
			switch (clientError)
			{
				case global::Android.Webkit.ClientError.BadUrl:
				case global::Android.Webkit.ClientError.UnsupportedScheme:
					return new BeigeWallError(Resources.Strings.SignInNoServerFound,
											  Resources.Strings.SignInMalFormedServerName,
											  BeigeWallErrorActionType.None,
											  string.Empty);
				case global::Android.Webkit.ClientError.Timeout:
				case global::Android.Webkit.ClientError.Connect:
					return new BeigeWallError(Resources.Strings.SignInNoServerFound,
											  Resources.Strings.SheetLiveViewErrorDetail,
											  BeigeWallErrorActionType.ReloadView,
											  Resources.Strings.RefreshButton);
				case global::Android.Webkit.ClientError.ProxyAuthentication:
				case global::Android.Webkit.ClientError.Authentication:
					return new BeigeWallError(Resources.Strings.LoginBadCredentials,
											  string.Empty,
											  BeigeWallErrorActionType.None,
											  string.Empty);
				case global::Android.Webkit.ClientError.HostLookup:
					return new BeigeWallError(Resources.Strings.SheetLiveViewErrorTitle,
											  Resources.Strings.SheetLiveViewErrorDetail,
											  BeigeWallErrorActionType.ReloadView,
											  Resources.Strings.RefreshButton);
				default:
					return new BeigeWallError(Resources.Strings.UnknownError,
											  Resources.Strings.SheetLiveViewErrorDetail,
											  BeigeWallErrorActionType.ReloadView,
											  Resources.Strings.RefreshButton);
			}
		}

		public static BeigeWallError FromSslErrorException(SslErrorException exception)
		{
			return new BeigeWallError(Resources.Strings.GenericSslErrorTitle,
											  Resources.Strings.GenericSslError,
											  BeigeWallErrorActionType.None,
											  string.Empty);
		}

		public static BeigeWallError FromHttpErrorException(HttpErrorException exception)
		{
			// The message joins the response's status code and reason phrase, for example 404 and
			// "Not Found" give "404: Not Found".
			return new BeigeWallError(Resources.Strings.GenericHttpErrorTitle,
										  $"{exception.WebResourceResponse.StatusCode}: {exception.WebResourceResponse.ReasonPhrase}",
										  BeigeWallErrorActionType.None,
										  string.Empty);
		}
	}
}
