/*
 * Wraps a comment to be deleted as a request message. The constructor rejects a null comment and a
 * comment without an Id, so CommentId can read Id.Value without a check. Accept dispatches to the
 * visitor overload for this type.
 */
using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
	public sealed class DeleteCommentRequestMessage : IRequestMessage
	{
        private Comment comment;

        public Int32 CommentId
        {
            get
            {
                return comment.Id.Value;
            }
        }

		public DeleteCommentRequestMessage(Comment comment)
		{
   			if (comment == null)
			{
				 throw new ArgumentNullException(nameof(comment));
			}

            if (!comment.Id.HasValue)
            {
                // A missing Id is reported as ArgumentNullException with parameter name "Id", not
                // as the comment argument.
                throw new ArgumentNullException("Id", "Cannot delete comment without an ID");
            }

            this.comment = comment;
		}

		public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
