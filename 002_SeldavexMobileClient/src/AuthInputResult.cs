/*
 * Carries the outcome of an authentication input prompt. It is either a non-null result with the
 * token it was produced under, or a user cancellation with no result, CancellationToken.None and
 * the AbortLoggingInToServer reason.
 */
using System.Threading;


namespace Seldavex.Mobile.Client
{
	public class AuthInputResult<T> where T : class
	{
		public CancellationReason CancellationReason = CancellationReason.None;
		public readonly bool IsCancelledByUser;
		public readonly CancellationToken CancellationToken;
		public readonly T Result;

		public AuthInputResult (T result, CancellationToken cancellationToken)
			: this (result, false, cancellationToken, CancellationReason.None)
		{
			// The private constructor has already assigned the fields by the time this check runs,
			// but a null result still fails construction.
			if (result == null) {
				throw new System.ArgumentNullException ("result");
			}
		}

		/// <summary>
		/// The goingBack argument is never read, so every call produces a user-cancelled result.
		/// </summary>
		public AuthInputResult (bool goingBack)
			: this (default (T), true, CancellationToken.None, CancellationReason.AbortLoggingInToServer)
		{
		}

		private AuthInputResult (T result, bool isCancelled, CancellationToken ct, CancellationReason reason)
		{
			this.Result = result;
			this.IsCancelledByUser = isCancelled;
			this.CancellationToken = ct;
			this.CancellationReason = reason;
		}
	}
}
