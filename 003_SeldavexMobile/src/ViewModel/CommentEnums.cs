/*
 * Status values for a comment and route values for retrieving comments.
 */
namespace Seldavex.Mobile.ViewModel
{

	public enum CommentStatus
	{
		Success = 0,
		Pending,
		Failed
	}

	public enum RetrieveCommentsRoute
	{
		Initializing = 0,
		PreviousComments,
		NewComments,
	}
}
