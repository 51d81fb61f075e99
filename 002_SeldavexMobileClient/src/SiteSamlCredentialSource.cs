/*
 * Links the authenticator to the UI by message passing. GetSiteSamlUsername publishes a request
 * that carries a TaskCompletionSource, then waits for a receiver to complete it.
 * PublishSiteSamlCompletedMessage forwards to a second callback. Both callbacks are required at
 * construction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{

	public class SiteSamlCredentialSource : ISiteSamlCredentialSource
	{
		private readonly Action<ServerUri, TaskCompletionSource<AuthInputResult<string>>> publishNeedSiteSamlUsernameMessage;
		private readonly Action publishSiteSamlCompletedMessage;

		public SiteSamlCredentialSource (Action<ServerUri, TaskCompletionSource<AuthInputResult<string>>> publishMessage
										 , Action publishSiteSamlCompletedMessage)
		{
			if (publishMessage == null) {
				throw new ArgumentNullException (nameof (publishMessage));
			}

            if (publishSiteSamlCompletedMessage == null)
            {
                throw new ArgumentNullException(nameof(publishSiteSamlCompletedMessage));
            }
			this.publishNeedSiteSamlUsernameMessage = publishMessage;
			this.publishSiteSamlCompletedMessage = publishSiteSamlCompletedMessage;
		}

		public async Task<AuthInputResult<string>> GetSiteSamlUsername (ServerUri serverUri, CancellationToken cancellationToken)
		{
			var taskSource = new TaskCompletionSource<AuthInputResult<string>> ();
			// The registration is made before publishing, so a token that is already cancelled, or
			// is cancelled later, cancels the task. TrySetCanceled does nothing if the receiver
			// completed the task first. Disposing the registration after the await detaches the
			// callback.
			using (cancellationToken.Register (() => taskSource.TrySetCanceled ())) {
				publishNeedSiteSamlUsernameMessage (serverUri, taskSource);
				return await taskSource.Task.ConfigureAwait (false);
			}
		}

		public void PublishSiteSamlCompletedMessage ()
		{
			publishSiteSamlCompletedMessage ();
		}
	}
}
