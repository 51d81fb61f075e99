/*
 * Supplies localized UI text to the rest of the app through static members that read from one
 * private singleton. A lookup goes from a static accessor to GetString, which asks the shared
 * ResourceManager for a key in the culture held by the singleton. A few accessors then insert an
 * argument with String.Format. The singleton also holds a replaceable IDateTimeFormatter,
 * initially itself, which turns dates into text for the modified and last-fetch labels. Culture
 * and DateTimeFormatter are plain static setters over shared state with no locking. A change shows
 * up in the next lookup, while text already fetched keeps the old language or date layout.
 */
namespace Seldavex.Mobile.Resources
{
	using System;
	using System.Globalization;
	using System.Resources;
	using System.Reflection;

	/// <summary>
	/// Exposes a <see cref="ResourceManager"/> instance that can be used to retrieve strings, etc.
	/// from our project's resource files
	/// </summary>
	public class Strings : IDateTimeFormatter
	{
		// Singleton
		private static readonly Strings Instance = new Strings();

		/// <summary>
		/// Looks up every text by key in the embedded resource set named
		/// "Seldavex.Mobile.Resources.Strings" in this assembly. A renamed or moved resource file
		/// must keep that base name, or lookups fail with MissingManifestResourceException.
		/// </summary>
		private readonly ResourceManager manager;
		/// <summary>
		/// Culture handed to ResourceManager on each GetString call and replaced through the
		/// Culture property. If it holds null, ResourceManager uses the thread's CurrentUICulture
		/// at the moment of each lookup instead of a fixed culture.
		/// </summary>
		private CultureInfo culture;
		/// <summary>
		/// Date formatter that ModifiedLabel and LastFetchLabel call. It starts as the singleton
		/// itself, whose Format ignores the template and the relative flag. Dates therefore come
		/// out in the general short "g" pattern until another formatter is assigned through
		/// DateTimeFormatter.
		/// </summary>
		private IDateTimeFormatter formatter;

		/// <summary>
		/// Private, so the static Instance field holds the only object. It runs once, when the type
		/// is first used, and the static members read its fields.
		/// </summary>
		private Strings()
		{
			// The culture is captured once, when the type is first touched. Later changes to
			// CultureInfo.CurrentUICulture are not followed unless Culture is set again. This takes
			// CurrentUICulture, not CurrentCulture, so the text language follows the display
			// language at startup.
			this.culture = CultureInfo.CurrentUICulture;
			// GetTypeInfo().Assembly resolves the assembly that defines Strings. The neutral
			// resources must therefore be embedded there, with satellite assemblies for other
			// cultures found relative to it.
			this.manager = new ResourceManager("Seldavex.Mobile.Resources.Strings", GetType().GetTypeInfo().Assembly);
			// The singleton is its own default formatter. This assignment matters because
			// DateTimeFormatter returns this field, and a null here would make ModifiedLabel and
			// LastFetchLabel throw on first use.
			this.formatter = this;
		}

		/// <summary>
		/// Looks up resourceId in the stored culture. ResourceManager falls back along the culture
		/// chain: with fr-CA selected and no fr-CA entry, it tries fr, then the neutral resources.
		/// A key found nowhere returns null rather than throwing.
		/// </summary>
		public static string GetString(string resourceId)
		{
			// Reads the culture field on each call, so a value set through Culture applies to the
			// next lookup; strings already handed out are not refreshed.
			return Instance.manager.GetString(resourceId, Instance.culture);
		}

		/// <summary>
		/// returns value of passed in string, marked as not needing localization
		/// </summary>
		/// <param name="nonlocalizable"></param>
		/// <returns></returns>
		public static string NoLoc(string nonlocalizable)
		{
			// Returns the argument unchanged, null included; no lookup happens and Culture has no
			// effect on it.
			return nonlocalizable;
		}

		/// <summary>
		/// Reads or replaces the culture used by GetString. It affects only resource lookups:
		/// String.Format arguments and the default date formatter still use the thread's
		/// CurrentCulture.
		/// </summary>
		public static CultureInfo Culture
		{
			// Returns the UI culture captured when the type was first used, unless it has been
			// replaced since; it can be null after a null assignment.
			get { return Instance.culture; }
			// No validation. Assigning null hands the choice back to ResourceManager, which then
			// uses CurrentUICulture on each lookup.
			set { Instance.culture = value; }
		}

		/// <summary>
		/// Exposes the formatter that ModifiedLabel and LastFetchLabel call. Assigning a different
		/// IDateTimeFormatter changes the date text in those labels without touching the resource
		/// text around it.
		/// </summary>
		public static IDateTimeFormatter DateTimeFormatter
		{
			// Returns the singleton itself until something else is assigned.
			get { return Instance.formatter; }
			// Null is accepted here, but the next ModifiedLabel or LastFetchLabel call then throws
			// NullReferenceException.
			set { Instance.formatter = value; }
		}

		// IDateTimeFormatter:
		// Our Portable Class Library projects cannot use NSDateFormatter today, so the easiest
		// way to support custom DateTime formatting is to expose an interface that lets the platform provide the formatter
		public string Format(DateTime dateTime, DateTemplate dateTemplate, bool useRelativeDates = true)
		{
			// The default formatter is a dummy
			return dateTime.ToString("g");
		}

		// Same for a special case that is used in comments - untargeted comments should show the full date relative to
		// the local timezone, regardless of age, if the user has preferences set to only show "Recently"
		public string FormatForComment(DateTime dateTime)
		{
			// The default formatter is a dummy
			return dateTime.ToString("g");
		}

		#region String Accessors

		/// <summary>
		/// Like the other plain accessors, this performs a fresh lookup on each read instead of
		/// caching the text, so a change of Culture is picked up at once.
		/// </summary>
		public static string HelpLinkUrlLanguage
		{
			// The key must match the resource name exactly, including case, since ResourceManager
			// lookups are case-sensitive by default. A typo yields null at run time and is not
			// caught at build time.
			get { return GetString("HelpLinkUrlLanguage"); }
		}

		public static string OpenHelpActionTitle
		{
			get { return GetString("OpenHelpActionTitle"); }
		}

		public static string SignOutOfServerActionTitle
		{
			get { return GetString("SignOutOfServerActionTitle"); }
		}

		public static string SiteSectionHeader
		{
			get { return GetString("SiteSectionHeader"); }
		}

		public static string RefreshButton
		{
			get { return GetString("RefreshButton"); }
		}

		public static string ShareButton
		{
			get { return GetString("ShareButton"); }
		}

		public static string DataAlertButton
		{
			get { return GetString("DataAlertButton"); }
		}

		public static string SubscribeButton
		{
			get { return GetString("SubscribeButton"); }
		}

		public static string PerformanceButton
		{
			get { return GetString("PerformanceButton"); }
		}

		public static string CustomViewsButton
		{
			get { return GetString("CustomViewsButton"); }
		}

		public static string DownloadButton
		{
			get { return GetString("DownloadButton"); }
		}

		public static string VideoRecordButton
		{
			get { return GetString("VideoRecordButton"); }
		}

		public static string ResumeDataButton
		{
			get { return GetString("ResumeDataButton"); }
		}

		public static string PauseDataButton
		{
			get { return GetString("PauseDataButton"); }
		}

		public static string RefreshDataButton
		{
			get { return GetString("RefreshDataButton"); }
		}

		public static string CommentsButton
		{
			get { return GetString("CommentsButton"); }
		}

		public static string FavoritesNavLabel
		{
			get { return GetString("FavoritesNavLabel"); }
		}

		public static string MissingSheetTitle
		{
			get { return GetString("MissingSheetTitle"); }
		}

		public static string NoInteractiveView
		{
			get { return GetString("NoInteractiveView"); }
		}

		public static string OkButtonTitle
		{
			get { return GetString("OkButtonTitle"); }
		}

		public static string SiteUrlPrompt
		{
			get { return GetString("SiteUrlPrompt"); }
		}

		public static string CancelButtonTitle
		{
			get { return GetString("CancelButtonTitle"); }
		}

		public static string AlternateServerErrorMessage
		{
			get { return GetString("AlternateServerErrorMessage"); }
		}

		public static string UntrustedServerAndAlternateServerErrorMessage
		{
			get { return GetString("UntrustedServerAndAlternateServerErrorMessage"); }
		}

		public static string UntrustedServerErrorMessage
		{
			get { return GetString("UntrustedServerErrorMessage"); }
		}

		public static string UntrustedSeldavexOnlineErrorMessage
		{
			get { return GetString("UntrustedSeldavexOnlineErrorMessage"); }
		}

		public static string SeldavexPublicErrorMessage
		{
			get { return GetString("SeldavexPublicErrorMessage"); }
		}

		public static string ServerNotSupportedErrorMessage
		{
			get { return GetString("ServerNotSupportedErrorMessage"); }
		}

		public static string ConnectionErrorTitle
		{
			get { return GetString("ConnectionErrorTitle"); }
		}

		public static string UnsupportedErrorTitle
		{
			get { return GetString("UnsupportedErrorTitle"); }
		}

		/// <summary>
		/// Inserts owner at the {0} item of the OwnerLabel text. A null owner is formatted as an
		/// empty string.
		/// </summary>
		public static string OwnerLabel(string owner)
		{
			// If the key is missing, the lookup yields null and String.Format throws
			// ArgumentNullException. A text that refers to {1} or higher throws FormatException,
			// because only one argument is supplied.
			return String.Format(Strings.GetString("OwnerLabel"), owner);
		}

		/// <summary>
		/// Formats modified through DateTimeFormatter first, then places that text into the
		/// ModifiedLabel resource. useRelativeDates stays at its default of true, so another
		/// formatter may render recent dates relatively; the default one ignores the flag.
		/// </summary>
		public static string ModifiedLabel(DateTime modified, DateTemplate modifiedDateTemplate)
		{
			// DateTimeFormatter is read on each call, so a formatter assigned later is used from
			// then on.
			return String.Format(Strings.GetString("ModifiedLabel"), DateTimeFormatter.Format(modified, modifiedDateTemplate));
		}

		/// <summary>
		/// Same path as ModifiedLabel with the LastFetchLabel text. With the default formatter, the
		/// date first becomes its general short date-time string, and that string fills {0}.
		/// </summary>
		public static string LastFetchLabel(DateTime sheet, DateTemplate sheetDateTemplate)
		{
			return String.Format(Strings.GetString("LastFetchLabel"), DateTimeFormatter.Format(sheet, sheetDateTemplate));
		}

		/// <summary>
		/// Single-argument format, like OwnerLabel; a null project becomes an empty string in the
		/// result.
		/// </summary>
		public static string ProjectLabel(string project)
		{
			return String.Format(Strings.GetString("ProjectLabel"), project);
		}

		/// <summary>
		/// server is inserted as given, with no parsing or trimming.
		/// </summary>
		public static string ConnectToLabel(string server)
		{
			return String.Format(Strings.GetString("ConnectToLabel"), server);
		}

		public static string SelectSiteTitle
		{
			get { return GetString("SelectSiteTitle"); }
		}

		public static string AllNavLabel
		{
			get { return GetString("AllNavLabel"); }
		}

		public static string RecentsNavLabel
		{
			get { return GetString("RecentsNavLabel"); }
		}

		public static string ErrorNoResultsTitle
		{
			get { return GetString("ErrorNoResultsTitle"); }
		}

		public static string ErrorNoResultsDetails
		{
			get { return GetString("ErrorNoResultsDetails"); }
		}

		public static string ErrorNoAllTitle
		{
			get { return GetString("ErrorNoAllTitle"); }
		}

		public static string ErrorNoAllDetails
		{
			get { return GetString("ErrorNoAllDetails"); }
		}

		public static string ErrorNoFavoritesTitle
		{
			get { return GetString("ErrorNoFavoritesTitle"); }
		}

		public static string ErrorNoFavoritesDetails
		{
			get { return GetString("ErrorNoFavoritesDetails"); }
		}

		public static string ErrorNoRecentsTitle
		{
			get { return GetString("ErrorNoRecentsTitle"); }
		}

		public static string ErrorNoRecentsDetails
		{
			get { return GetString("ErrorNoRecentsDetails"); }
		}

		public static string ErrorNoResultsFoundTitle
		{
			get { return GetString("ErrorNoResultsFoundTitle"); }
		}

		public static string ErrorNoResultsFoundDetails
		{
			get { return GetString("ErrorNoResultsFoundDetails"); }
		}

		public static string ErrorServerTitle
		{
			get { return GetString("ErrorServerTitle"); }
		}

		public static string ErrorServerDetails
		{
			get { return GetString("ErrorServerDetails"); }
		}

		public static string ErrorServerOnFavoritesFilterTitle
		{
			get { return GetString("ErrorServerOnFavoritesFilterTitle"); }
		}

		public static string ErrorServerOnFavoritesFilterDetails
		{
			get { return GetString("ErrorServerOnFavoritesFilterDetails"); }
		}

		public static string FavoriteNoServerConnectionError
		{
			get { return GetString("FavoriteNoServerConnectionError"); }
		}

		public static string FavoriteUnknownError
		{
			get { return GetString("FavoriteUnknownError"); }
		}

		public static string SignInHttpWarning
		{
			get { return GetString("SignInHttpWarning"); }
		}

		public static string SignInNoServerFound
		{
			get { return GetString("SignInNoServerFound"); }
		}

		public static string SignInServerInvalidResponse
		{
			get { return GetString("SignInServerInvalidResponse"); }
		}

		public static string SignInMalFormedServerName
		{
			get { return GetString("SignInMalFormedServerName"); }
		}

		public static string LoginBadCredentials
		{
			get { return GetString("LoginBadCredentials"); }
		}

		public static string LoginSiteNoAccess
		{
			get { return GetString("LoginSiteNoAccess"); }
		}

		public static string LoginSiteSuspended
		{
			get { return GetString("LoginSiteSuspended"); }
		}

		public static string LoginSiteLocked
		{
			get { return GetString("LoginSiteLocked"); }
		}

		public static string LoginSiteUnvisited
		{
			get { return GetString("LoginSiteUnvisited"); }
		}

		public static string LoginSAMLFailureTitle
		{
			get { return GetString("LoginSAMLFailureTitle"); }
		}

		public static string LoginSAMLFailureMessage
		{
			get { return GetString("LoginSAMLFailureMessage"); }
		}

		public static string LoginConnectSAMLFailureMessage
		{
			get { return GetString("LoginConnectSAMLFailureMessage"); }
		}

		public static string LoginIntegratedFailureMessage
		{
			get { return GetString("LoginIntegratedFailureMessage"); }
		}

		public static string SwitchSiteNoServerFound
		{
			get { return GetString("SwitchSiteNoServerFound"); }
		}

		public static string ViewDataTitle
		{
			get { return GetString("ViewDataTitle"); }
		}

		public static string UsernameAlertFieldHint
		{
			get { return GetString("UsernameAlertFieldHint"); }
		}

		public static string PasswordAlertFieldHint
		{
			get { return GetString("PasswordAlertFieldHint"); }
		}

		public static string ShowPasswordTitle
		{
			get { return GetString("ShowPasswordTitle"); }
		}

		public static string HidePasswordTitle
		{
			get { return GetString("HidePasswordTitle"); }
		}

		public static string ChooseAServerTitle
		{
			get { return GetString("ChooseAServerTitle"); }
		}

		public static string ConnectTitle
		{
			get { return GetString("ConnectTitle"); }
		}

		public static string GalleryName
		{
			get { return GetString("GalleryName"); }
		}

		/// <summary>
		/// Builds the sign-in title for a named server through the same String.Format path. A
		/// missing SignIntoServerTitle key throws ArgumentNullException here instead of returning
		/// null.
		/// </summary>
		public static string SignIntoServerTitle(string server)
		{
			return String.Format(Strings.GetString("SignIntoServerTitle"), server);
		}

		public static string SignInBackTitle
		{
			get { return GetString("SignInBackTitle"); }
		}

		public static string UnsupportedUrlErrorMessage
		{
			get { return GetString("UnsupportedUrlErrorMessage"); }
		}

		public static string RecentServersTitle
		{
			get { return GetString("RecentServersTitle"); }
		}

		public static string ConnectToSeldavexOnlineTitle
		{
			get { return GetString("ConnectToSeldavexOnlineTitle"); }
		}

		public static string BackButtonDefaultTitle
		{
			get { return GetString("BackButtonDefaultTitle"); }
		}
		public static string EditLabel
		{
			get { return GetString("EditLabel"); }
		}

		public static string LiveViewSegment
		{
			get { return GetString("LiveViewSegment"); }
		}

		public static string PreviewSegment
		{
			get { return GetString("PreviewSegment"); }
		}

		public static string OfflineButton
		{
			get { return GetString("OfflineButton"); }
		}
		public static string CancelButtonDefaultTitle
		{
			get { return GetString("CancelButtonDefaultTitle"); }
		}

		public static string RevertLabel
		{
			get { return GetString("RevertLabel"); }
		}

		public static string SaveLabel
		{
			get { return GetString("SaveLabel"); }
		}

		public static string SaveAsLabel
		{
			get { return GetString("SaveAsLabel"); }
		}

		public static string DoNotSaveLabel
		{
			get { return GetString("DoNotSaveLabel"); }
		}

		/// <summary>
		/// Like the other plain accessors, this returns null, not an exception, when its key is
		/// absent from every culture in the fallback chain.
		/// </summary>
		public static string UnknownError
		{
			get { return GetString("UnknownError"); }
		}

		public static string SheetLiveViewErrorTitle
		{
			get { return GetString("SheetLiveViewErrorTitle"); }
		}

		public static string SheetLiveViewErrorDetail
		{
			get { return GetString("SheetLiveViewErrorDetail"); }
		}

		public static string SheetOfflineViewErrorTitle
		{
			get { return GetString("SheetOfflineViewErrorTitle"); }
		}

		public static string SheetOfflineViewErrorDetail
		{
			get { return GetString("SheetOfflineViewErrorDetail"); }
		}

		public static string SheetPreviewImageErrorTitle
		{
			get { return GetString("SheetPreviewImageErrorTitle"); }
		}

		public static string SheetPreviewImageErrorDetail
		{
			get { return GetString("SheetPreviewImageErrorDetail"); }
		}

		public static string SheetPreviewImageTooLargeErrorDetail
		{
			get { return GetString("SheetPreviewImageTooLargeErrorDetail"); }
		}

		public static string SheetPreviewImageViewErrorDetail
		{
			get { return GetString("SheetPreviewImageViewErrorDetail"); }
		}

		public static string SheetPreviewImageDataSourceErrorDetail
		{
			get { return GetString("SheetPreviewImageDataSourceErrorDetail"); }
		}

		public static string SheetPreviewTapThroughMessage
		{
			get { return GetString("SheetPreviewTapThroughMessage"); }
		}

		public static string CustomerSupportOnTitle
		{
			get { return GetString("CustomerSupportOnTitle"); }
		}

		public static string CustomerSupportOnMessage
		{
			get { return GetString("CustomerSupportOnMessage"); }
		}

		public static string CustomerSupportOnDismissButton
		{
			get { return GetString("CustomerSupportOnDismissButton"); }
		}

		public static string CustomerSupportSettingsButton
		{
			get { return GetString("CustomerSupportSettingsButton"); }
		}

		public static string SupportEmailSubject
		{
			get { return GetString("SupportEmailSubject"); }
		}

		public static string SupportEmailBeginning
		{
			get { return GetString("SupportEmailBeginning"); }
		}

		public static string SupportEmailNameAndCaseNumber
		{
			get { return GetString("SupportEmailNameAndCaseNumber"); }
		}

		public static string SupportEmailContact
		{
			get { return GetString("SupportEmailContact"); }
		}

		public static string SupportEmailReproSteps
		{
			get { return GetString("SupportEmailReproSteps"); }
		}

		public static string SupportEmailThanksFromSeldavex
		{
			get { return GetString("SupportEmailThanksFromSeldavex"); }
		}

		public static string SupportEmailResultCanceledTitle
		{
			get { return GetString("SupportEmailResultCanceledTitle"); }
		}

		public static string SupportEmailResultCanceledText
		{
			get { return GetString("SupportEmailResultCanceledText"); }
		}

		public static string SupportEmailResultSavedTitle
		{
			get { return GetString("SupportEmailResultSavedTitle"); }
		}

		public static string SupportEmailResultSavedText
		{
			get { return GetString("SupportEmailResultSavedText"); }
		}

		public static string SupportEmailResultSentTitle
		{
			get { return GetString("SupportEmailResultSentTitle"); }
		}

		public static string SupportEmailResultSentText
		{
			get { return GetString("SupportEmailResultSentText"); }
		}

		public static string SupportEmailResultFailureTitle
		{
			get { return GetString("SupportEmailResultFailureTitle"); }
		}

		public static string SupportEmailResultFailureText
		{
			get { return GetString("SupportEmailResultFailureText"); }
		}

		public static string SupportEmailComposeFailureText
		{
			get { return GetString("SupportEmailComposeFailureText"); }
		}

		public static string SortByNameTitle
		{
			get { return GetString("SortByNameTitle"); }
		}

		public static string SortByOwnerTitle
		{
			get { return GetString("SortByOwnerTitle"); }
		}

		public static string SortByProjectTitle
		{
			get { return GetString("SortByProjectTitle"); }
		}

		public static string SortByModifiedTitle
		{
			get { return GetString("SortByModifiedTitle"); }
		}

		public static string SortByFormatTitle
		{
			get { return GetString("SortByFormatTitle"); }
		}

		public static string SortByDateAccessedTitle
		{
			get { return GetString("SortByDateAccessedTitle"); }
		}

		public static string SortDirectionAscendingTitle
		{
			get { return GetString("SortDirectionAscendingTitle"); }
		}

		public static string SortDirectionDescendingTitle
		{
			get { return GetString("SortDirectionDescendingTitle"); }
		}

		public static string SeldavexOnlineServerDisplayName
		{
			get { return GetString("SeldavexOnlineServerDisplayName"); }
		}

		public static string AuthoringBackBeforeSaveMessage
		{
			get { return GetString("AuthoringBackBeforeSaveMessage"); }
		}

		public static string OpenInBrowserButtonTitle
		{
			get { return GetString("OpenInBrowserButtonTitle"); }
		}

		public static string ContinueInAppButtonTitle
		{
			get { return GetString("ContinueInAppButtonTitle"); }
		}

		public static string MoreInfoButtonTitle
		{
			get { return GetString("MoreInfoButtonTitle"); }
		}

		public static string WorkbooksAndSheetsFormatFilterOption
		{
			get { return GetString("WorkbooksAndSheetsFormatFilterOption"); }
		}

		public static string WorkbooksOnlyFormatFilterOption
		{
			get { return GetString("WorkbooksOnlyFormatFilterOption"); }
		}

		public static string SheetsOnlyFormatFilterOption
		{
			get { return GetString("SheetsOnlyFormatFilterOption"); }
		}

		public static string FormatFilterPopoverTitle
		{
			get { return GetString("FormatFilterPopoverTitle"); }
		}

		public static string SortPopoverTitle
		{
			get { return GetString("SortPopoverTitle"); }
		}
		public static string SheetSelectorPopoverTitle
		{
			get { return GetString("SheetSelectorPopoverTitle"); }
		}

		public static string ServerActionPopoverTitle
		{
			get { return GetString("ServerActionPopoverTitle"); }
		}

		public static string DoneButtonTitle
		{
			get { return GetString("DoneButtonTitle"); }
		}

		public static string NameFieldTitle
		{
			get { return GetString("NameFieldTitle"); }
		}

		public static string ProjectFieldTitle
		{
			get { return GetString("ProjectFieldTitle"); }
		}

		public static string OwnerFieldTitle
		{
			get { return GetString("OwnerFieldTitle"); }
		}

		public static string ModifiedFieldTitle
		{
			get { return GetString("ModifiedFieldTitle"); }
		}

		public static string TagFieldTitle
		{
			get { return GetString("TagFieldTitle"); }
		}

		public static string FieldValuesPopoverTitle
		{
			get { return GetString("FieldValuesPopoverTitle"); }
		}

		public static string AddFilterPopoverTitle
		{
			get { return GetString("AddFilterPopoverTitle"); }
		}

		/// <summary>
		/// String.Format boxes count and formats it with CurrentCulture, so a {0} item receives 3
		/// for a count of 3. One key serves every count, so no separate plural text is selected.
		/// </summary>
		public static string FilterPopoverTitle(int count)
		{
			return String.Format(Strings.GetString("FilterPopoverTitle"), count);
		}

		public static string ErrorPageLoadFailedTitle
		{
			get { return GetString("ErrorPageLoadFailedTitle"); }
		}

		public static string ErrorPageLoadFailedDetails
		{
			get { return GetString("ErrorPageLoadFailedDetails"); }
		}

		public static string ErrorRetrievingNextPageMessage
		{
			get { return GetString("ErrorRetrievingNextPageMessage"); }
		}

		public static string NoFieldValuesMessage
		{
			get { return GetString("NoFieldValuesMessage"); }
		}

		public static string RetryButtonTitle
		{
			get { return GetString("RetryButtonTitle"); }
		}

		/// <summary>
		/// Read from the resource set like display text, so it goes through the same culture
		/// fallback and can differ by culture if a satellite defines it.
		/// </summary>
		public static string AnalyticsId
		{
			get { return GetString("AnalyticsId"); }
		}

		public static string SendEmail
		{
			get { return GetString("SendEmail"); }
		}

		public static string EmailClientNotInstalled
		{
			get { return GetString("EmailClientNotInstalled"); }
		}

		public static string ChooseAnApplication
		{
			get { return GetString("ChooseAnApplication"); }
		}

		public static string NoProperApplicationInstalled
		{
			get { return GetString("NoProperApplicationInstalled"); }
		}

		public static string GenericSslErrorTitle
		{
			get { return GetString("GenericSslErrorTitle"); }
		}

		public static string GenericSslError
		{
			get { return GetString("GenericSslError"); }
		}

		public static string GenericHttpErrorTitle
		{
			get { return GetString("GenericHttpErrorTitle"); }
		}

		#endregion

		#region NSError Strings

		/// <summary>
		/// Resolved through the same GetString path as the accessors above; the region only groups
		/// it.
		/// </summary>
		public static string UserNotFound
		{
			get { return GetString("UserNotFound"); }
		}

		#endregion

		/// <summary>
		/// The comment-screen texts from here on resolve the same way, with one lookup per read and
		/// null for an absent key.
		/// </summary>
		public static string CommentsTitle
		{
			get { return GetString("CommentsTitle"); }
		}

		public static string PostCommentButtonTitle
		{
			get { return GetString("PostCommentButtonTitle"); }
		}

		public static string CommentsPending
		{
			get { return GetString("CommentsPending"); }
		}

		public static string CommentsFailed
		{
			get { return GetString("CommentsFailed"); }
		}

		public static string NoCommentsTitle
		{
			get { return GetString("NoCommentsTitle"); }
		}

		public static string NoCommentsMessage
		{
			get { return GetString("NoCommentsMessage"); }
		}

		public static string FailedCommentsTitle
		{
			get { return GetString("FailedCommentsTitle"); }
		}

		public static string FailedCommentsMessage
		{
			get { return GetString("FailedCommentsMessage"); }
		}

		public static string FailedCommentsPermissionsMessage
		{
			get { return GetString("FailedCommentsPermissionsMessage"); }
		}

		public static string DataExportErrorTitle
		{
			get { return GetString("DataExportErrorTitle"); }
		}

		public static string DataExportError
		{
			get { return GetString("DataExportError"); }
		}

		public static string VideoRecordingErrorTitle
		{
			get { return GetString("VideoRecordingErrorTitle"); }
		}

		public static string AuthoringBackBeforeSaveWithNativeViewingToolbarMessage
		{
			get { return GetString("AuthoringBackBeforeSaveWithNativeViewingToolbarMessage"); }
		}

		public static string DeepLinkPublicNotSupportedError
		{
			get { return GetString("DeepLinkPublicNotSupportedError"); }
		}

		public static string DeepLinkNotSignedInError
		{
			get { return GetString("DeepLinkNotSignedInError"); }
		}
    
		public static string DeepLinkSignedIntoDifferentServerError
		{
			get { return GetString("DeepLinkSignedIntoDifferentServerError"); }
		}

		public static string DeepLinkSignedIntoDifferentSiteError
		{
			get { return GetString("DeepLinkSignedIntoDifferentSiteError"); }
		}

		public static string DeepLinkUriParseError
		{
			get { return GetString("DeepLinkUriParseError"); }
		}

		public static string DeepLinkUriParseErrorTitle
		{
			get { return GetString("DeepLinkUriParseErrorTitle"); }
		}
    
		public static string CommentsMessageRetryTitle
		{
			get { return GetString("CommentsMessageRetryTitle"); }
		}

		public static string CommentsRetryOptionTitle
		{
			get { return GetString("CommentsRetryOptionTitle"); }
		}
		
		public static string CommentsDeleteOptionTitle
		{
			get { return GetString("CommentsDeleteOptionTitle"); }
		}

		public static string CommentsCopyOptionTitle
		{
			get { return GetString("CommentsCopyOptionTitle"); }
		}

		public static string CommentsFailedToLoadPreviousPageError
		{
			get { return GetString("CommentsFailedToLoadPreviousPageError"); }
		}

		public static string CommentsFailedToLoadPreviousPageNetworkError
		{
			get { return GetString("CommentsFailedToLoadPreviousPageNetworkError"); }
		}

		public static string CommentsLargerVizSnapshotFailedToLoad
		{
			get { return GetString("CommentsLargerVizSnapshotFailedToLoad"); }
		}

		public static string CommentsLargerVizSnapshotFailedToLoadNetworkError
		{
			get { return GetString("CommentsLargerVizSnapshotFailedToLoadNetworkError"); }
		}

		public static string CommentsFailedToDeleteCommentError
		{
			get { return GetString("CommentsFailedToDeleteCommentError"); }
		}

		public static string CommentsUserRemoved
		{
			get { return GetString("CommentsUserRemoved"); }
		}

		public static string NewCommentHint
		{
			get { return GetString("NewCommentHint"); }
		}

		public static string AddFavorite
		{
			get { return GetString("AddFavorite");  }
		}
		public static string RemoveFavorite
		{
			get { return GetString("RemoveFavorite"); }
		}

		public static string SendLogsDescription
		{
			get { return GetString("SendLogsDescription"); }
		}

		public static string SendLogsSettingsLink
		{
			get { return GetString("SendLogsSettingsLink"); }
		}

		public static string SendLogsReproStepsLabel
		{
			get { return GetString("SendLogsReproStepsLabel"); }
		}

		public static string ProxyAuthNeededErrorMessage
		{
			get { return GetString("ProxyAuthNeededErrorMessage"); }
		}

		public static string ProxyAuthViewControllerTitle
		{
			get { return GetString("ProxyAuthViewControllerTitle"); }
		}

		public static string AnnotationSnapshotGenerationError
		{
			get { return GetString("AnnotationSnapshotGenerationError"); }
		}
		public static string AnnotationSuccessfulShareMessage
		{
			get { return GetString("AnnotationSuccessfulShareMessage"); }
		}
		public static string AnnotationStrokeWidthThinLabel
		{
			get { return GetString("AnnotationStrokeWidthThinLabel"); }
		}
		public static string AnnotationStrokeWidthNormalLabel
		{
			get { return GetString("AnnotationStrokeWidthNormalLabel"); }
		}
		/// <summary>
		/// Thin, normal and thick stroke labels are three independent keys. Adding a width means
		/// adding both a resource entry and an accessor here.
		/// </summary>
		public static string AnnotationStrokeWidthThickLabel
		{
			get { return GetString("AnnotationStrokeWidthThickLabel"); }
		}

		/// <summary>
		/// Places sheetName at {0} of the email subject text. The name is inserted literally, with
		/// no escaping or length limit.
		/// </summary>
		public static string AnnotationEmailSubject(string sheetName)
		{
			return String.Format(Strings.GetString("AnnotationEmailSubject"), sheetName);
		}

		public static string AnnotationEmailBody
		{
			get { return GetString("AnnotationEmailBody"); }
		}

		/// <summary>
		/// sheetUrl is inserted literally into the share body; a null URL leaves the {0} item
		/// empty.
		/// </summary>
		public static string AnnotationGenericShareBody(string sheetUrl)
		{
			return String.Format(Strings.GetString("AnnotationGenericShareBody"), sheetUrl);
		}

		public static string SendLabel
		{
			get { return GetString("SendLabel"); }
		}

		/// <summary>
		/// Plain lookup, unlike AnnotationGenericShareBody, which takes an argument.
		/// </summary>
		public static string AnnotationGenericShareSubject
		{
			get { return GetString("AnnotationGenericShareSubject"); }
		}
	}

	/// <summary>
	/// Contract for turning a DateTime into display text for a chosen DateTemplate. Strings
	/// implements it as the fallback, and a replacement is installed through
	/// Strings.DateTimeFormatter.
	/// </summary>
	public interface IDateTimeFormatter
	{
		/// <summary>
		/// Calls made through this interface, as ModifiedLabel and LastFetchLabel make them, take
		/// the default of true for useRelativeDates from here. C# binds optional defaults to the
		/// compile-time type, so a different default on an implementing method does not apply to
		/// those calls.
		/// </summary>
		string Format(DateTime dateTime, DateTemplate dateTemplate, bool useRelativeDates = true);
	}

	/// <summary>
	/// Date layouts a formatter is asked for. The values count up from ShortDate = 0: ShortTime is
	/// 1, ShortDateTime 2, ShortDateTimeNoYear 3, CommentsDate 4 and RelativeDateTime 5.
	/// </summary>
	public enum DateTemplate
	{
		/// <summary>
		/// Inserting a member before the end shifts the numbers of those after it. That changes the
		/// meaning of any value that has been stored or cast as an integer.
		/// </summary>
		ShortDate = 0,
		ShortTime,
		ShortDateTime,
		ShortDateTimeNoYear,
		CommentsDate,
		/// <summary>
		/// The default formatter in Strings treats this like any other template and still prints an
		/// absolute general date-time.
		/// </summary>
		RelativeDateTime
	}

}
