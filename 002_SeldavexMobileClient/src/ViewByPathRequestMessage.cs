/*
 * Request message carrying a view path, stored as given without checks; Accept dispatches to the
 * visitor overload for this type.
 */
using System.Net.Http;

namespace Seldavex.Mobile.Client
{
	public sealed class ViewByPathRequestMessage : IRequestMessage
	{
	    public ViewByPathRequestMessage(string path)
		{
            Path = path;
		}

        public string Path { get; }

        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }
	}
}
