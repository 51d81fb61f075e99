/*
 * Implements the comments repository with already-completed tasks that carry no data: empty pages,
 * null comments and images, and deletes that do nothing, with no I/O.
 */
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public class EmptyCommentsRepository : ICommentsRepository
    {
        public Task<Sheet> GetViewByPath(string path, CancellationToken cancellationToken)
        {
            // A Sheet built from null is returned, not a null Sheet, so callers can dereference
            // the result.
            return Task.FromResult<Sheet>(new Sheet(null));
        }

        public Task<ItemPage<Comment>> GetComments(ISheetItem sheetItem, int pageNumber, CommentsFilterClause clause, CancellationToken cancellationToken)
        {
            // Callers get an empty Comment array rather than null; this page passes 0, 1, 1 to
            // ItemPage, while the users page passes 0, 1, 0.
            return Task.FromResult<ItemPage<Comment>>(new ItemPage<Comment>(0, 1, 1, new Comment[0]));
        }

        public Task<Comment> CreateComment(ISheetItem sheetItem, string text, string markupText, CancellationToken cancellationToken)
        {
            // Creating a comment yields null, so callers must handle a missing created comment.
            return Task.FromResult<Comment>(null);
        }

        public Task DeleteComment(Comment comment, CancellationToken cancellationToken)
        {
            // Task.FromResult(0) is an already-completed Task, so awaiting the delete returns at
            // once.
            return Task.FromResult(0);
        }

        public Task<IImage> GetVizSnapshotImage(VizSnapshot vizSnapshot, ImageType imageType, CancellationToken cancellationToken)
        {
            return Task.FromResult<IImage>(null);
        }

        public Task<ItemPage<User>> GetUsers(Query query, int pageNumber, CancellationToken cancellationToken)
        {
            return Task.FromResult<ItemPage<User>>(new ItemPage<User>(0, 1, 0, new User[0]));
        }

        public Task<IImage> GetUserImage(User user, CancellationToken cancellationToken, CacheFreshness cacheFreshness = CacheFreshness.Expired)
        {
            return Task.FromResult<IImage>(null);
        }
    }
}
