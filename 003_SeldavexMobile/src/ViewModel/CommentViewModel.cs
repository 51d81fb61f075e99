using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.ViewModel.Helpers;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.ViewModel
{
	/// <summary>
	/// Wraps one Comment for display; the wrapped comment is fixed at construction and never null,
	/// so every accessor reads straight through to it.
	/// </summary>
	public class CommentViewModel : PropertyChangeNotifier
	{
		#region Members
		private readonly Comment comment;
		private string createdAtDisplay;
		private CommentStatus commentStatus;
		private bool isDownloadingVizSnapshot;
		#endregion

		#region Accessors
		public Comment Comment
		{
			get { return this.comment; }
		}

		public string CommentPlain
		{
			get { return this.comment.Text; }
		}

		public User Author
		{
			get { return this.comment.Author; }
		}

		public DateTimeOffset CreatedAt
		{
			get { return this.comment.CreatedAt; }
		}

		public VizSnapshot VizSnapshot
		{
			get { return this.comment.VizSnapshot; }
		}

		public IList<UserMention> UserMentions
		{
			get { return this.comment.UserMentions; }
		}

		public string CreatedAtDisplay
		{
			get { return this.createdAtDisplay; }
			private set 
			{
				if (this.createdAtDisplay != value) 
				{
					this.createdAtDisplay = value;
					this.HasChanged();
				}
			}
		}

		public CommentStatus CommentStatus
		{
			get { return this.commentStatus; }
			set
			{
				if (this.commentStatus != value) 
				{
					this.commentStatus = value;
					this.HasChanged();
					// The timestamp text depends on status, so it is recomputed after every status
					// change.
					this.UpdateCreatedAtDisplay();
				}
            }
        }

		public bool IsCommentTextEmpty
		{
			// Empty only when there is no text and no mentions; a null mention list counts as
			// none.
			get { return string.IsNullOrEmpty(this.CommentPlain) && (this.UserMentions == null || this.UserMentions.Count < 1); }
		}

		public bool IsDownloadingVizSnapshot
		{
			get { return this.isDownloadingVizSnapshot; }
			set
			{
				if (this.isDownloadingVizSnapshot != value)
				{
					this.isDownloadingVizSnapshot = value;
					this.HasChanged();
				}
			}
		}
		#endregion

		#region Constructors

		public CommentViewModel(Comment comment)
		{
			if (comment == null)
				throw new ArgumentNullException("comment");

			this.comment = comment;
			// Status starts as Success (the enum default), so a new instance shows a formatted
			// date until a status is set.
			this.UpdateCreatedAtDisplay();
		}
		#endregion

		#region UpdateComment

		/// <summary>
		/// Copies only the date and Id from the given comment into the wrapped one, keeping text
		/// and author. The field is set directly and the notification raised by name, so the
		/// display is refreshed even when the status value is unchanged.
		/// </summary>
		public void UpdateComment(Comment comment, CommentStatus status = CommentStatus.Success)
		{
			// The argument is not null-checked; a null comment throws here.
			this.comment.CreatedAt = comment.CreatedAt;
			this.comment.Id = comment.Id;
			this.commentStatus = status;

			this.HasChanged("CommentStatus");
			this.UpdateCreatedAtDisplay();
		}
		#endregion

		#region Update Display Times
		private void UpdateCreatedAtDisplay()
		{
			switch (this.CommentStatus)
			{
			case CommentStatus.Pending:
				this.CreatedAtDisplay = Strings.CommentsPending;
				break;

			case CommentStatus.Failed:
				this.CreatedAtDisplay = Strings.CommentsFailed;
				break;

			default:
				var localdate = this.comment.CreatedAt.LocalDateTime;
				// Today shows only the time, another year shows the long date with year, and any
				// other day this year shows the short date.
				if (localdate.Date == DateTime.Today)
					this.CreatedAtDisplay = Strings.DateTimeFormatter.Format(localdate, DateTemplate.ShortTime);
				else if (localdate.Year != DateTime.Today.Year)
					this.CreatedAtDisplay = Strings.DateTimeFormatter.Format(localdate, DateTemplate.ShortDate);
				else
					this.CreatedAtDisplay = Strings.DateTimeFormatter.Format(localdate, DateTemplate.CommentsDate);
				break;
			}
		}
		#endregion

		#region Equality and Comparison

		public override bool Equals(object obj)
		{
			if (obj == this)
				return true;

			var vm = obj as CommentViewModel;
			if (vm == null)
				return false;

			// Equality and the hash code both follow the wrapped comment, so they stay consistent
			// with each other.
			return Object.Equals(this.comment, vm.comment);
		}

		public override int GetHashCode()
		{
			return this.comment.GetHashCode();
		}

		/// <summary>
		/// Determines whether the current comment is identical to the comment being compared.
		///
		/// The method first checks if both are the same reference. If not, it verifies that neither are null.
		/// If both objects are not references to the same comment, it verifies that the IDs are null, and
		/// calls Equals to check whether or not both objects match. If either comment doesn't have a Comment ID, that means
		/// the comment is still being sent to the server, so it has a local ID of null, 
		/// To avoid the two comments being equal in that case, it compares the internal comments. 
		/// If IDs are non-null, it checks that the IDs are identical.
		/// </summary>
		/// <param name="other">The comment to compare.</param>
		/// <returns><c>true</c> if the Comments equal, <c>false</c> otherwise.</returns>
		public bool HasSameComment(CommentViewModel other)
		{
			if (this == other)
				return true;

			if (other == null)
				return false;

			var originalId = this.comment.Id;
			// Two comments without an Id fall back to comparing the wrapped objects, so two unsent
			// comments are not treated as the same one.
			if (!originalId.HasValue)
			{
				var secondId = other.comment.Id;
				if (!secondId.HasValue)
				{
					// Verify that the comments are equal. 
					// A null Comment ID means that comment is still pending.
					return Object.Equals(comment, other.comment);
				}
			}

			// At least one ID was not null. Check internal equality.
			return originalId == other.comment.Id;
		}

		#endregion

		public bool CanDelete(User currentUser)
		{
			// Ownership is decided by identifier, and an author with no identifier never matches.
			// A null currentUser throws unless the comment can be deleted without ownership.
			return (this.CommentStatus != CommentStatus.Pending) // A pending comment can't be deleted.
				&& (this.comment.CanDeleteWithoutOwnership || currentUser.Identifier == this.Author?.Identifier); 

		}
	}
}
