/*
 * An immutable request for a snapshot image of a viz in a concrete image format. Both inputs are
 * validated in the constructor, and the visitor turns the message into a request.
 */
using System;

using Seldavex.Mobile.Domain;


namespace Seldavex.Mobile.Client
{
	public sealed class VizSnapshotRequestMessage : IRequestMessage
	{
		public VizSnapshotRequestMessage (VizSnapshot vizSnapshot, ImageType imageType)
		{
			if (vizSnapshot == null) {
				throw new ArgumentNullException (nameof (vizSnapshot));
			}

			// A request needs a concrete format; Undefined is rejected.
			if (imageType == ImageType.Undefined) {
				// The parameter name is passed as the exception message, not as ParamName.
				throw new ArgumentException (nameof (imageType));
			}

			this.VizSnapshot = vizSnapshot;
			this.ImageType = imageType;
		}

		public VizSnapshot VizSnapshot {
			get;
		}

		public ImageType ImageType {
			get;
		}

		public TResult Accept<TResult> (IRequestMessageVisitor<TResult> visitor)
		{
			return visitor.Visit (this);
		}
	}
}
