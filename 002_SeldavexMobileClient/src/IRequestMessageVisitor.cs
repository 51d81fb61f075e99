/*
 * Declares one Visit overload per request message type, so the handling for a message is chosen
 * through that message's Accept call rather than by type checks. Adding a request message type
 * means adding an overload here, which every implementation of this visitor must then supply.
 */
using Seldavex.Mobile.Client.Http.VizPortal;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Defines a visitor for requests.
	/// </summary>
	public interface IRequestMessageVisitor<TResult>
	{
		/// <summary>
		/// Overload resolution happens at compile time, so only a call made with a concrete message
		/// type, as inside that type's Accept, reaches its own overload.
		/// </summary>
		TResult Visit(PublicKeyRequestMessage message);
		TResult Visit(LoginRequestMessage message);
		TResult Visit(SessionInfoRequestMessage message);
		TResult Visit(SamlLoginRequestMessage message);
		TResult Visit(WindowsIntegratedLoginRequestMessage message);
		TResult Visit(LogoutRequestMessage message);
		TResult Visit(SwitchSiteMessage message);
		TResult Visit(WorkbooksRequestMessage message);
        TResult Visit(ViewsRequestMessage message);
        TResult Visit(UpdateFavoriteRequestMessage message);
        TResult Visit(SheetImageRequestMessage message);
        TResult Visit(ThumbnailImageRequestMessage message);
        TResult Visit(FavoriteIdentifierListRequestMessage message);
        TResult Visit(EnrollDeviceRequestMessage message);
        TResult Visit(MarkAsRecentRequestMessage message);
        TResult Visit(FieldValuesRequestMessage message);
        TResult Visit(DetailedRecentsRequestMessage message);
        TResult Visit(CommentsRequestMessage message);
        TResult Visit(CreateCommentRequestMessage message);
        TResult Visit(DeleteCommentRequestMessage message);
        TResult Visit(UserImageRequestMessage message);
        TResult Visit(UsersRequestMessage message);
        TResult Visit(ProjectsRequestMessage message);
        TResult Visit(VizSnapshotRequestMessage message);
        TResult Visit(SiteSamlLoginInfoRequestMessage message);
        TResult Visit(ServerSettingsRequestMessage message);
        TResult Visit(ViewByPathRequestMessage message);
    }
}
