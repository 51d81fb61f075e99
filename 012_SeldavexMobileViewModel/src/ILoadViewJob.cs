/*
 * Describes a job that loads a view from a URI for a server host and site, run with the shared
 * DeepLinkingDependency, a cancellation token, a DeepLinkCommand handler and a transition context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.ViewModel
{
    public interface ILoadViewJob
    {
        Uri Uri { get; }
        string ServerHostname { get; }
        string SiteIdentifier { get; }

        Task Run(
            DeepLinkingDependency dependency,
            CancellationToken cancellationToken,
            ICommandHandler<DeepLinkCommand> commandHandler,
            IViewTransitionContext uiContext);
    }
}
