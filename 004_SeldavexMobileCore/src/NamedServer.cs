/*
 * Immutable pair of a server name and its link, with value equality over both fields.
 */
using System;

namespace Seldavex.Mobile.Core
{
	public class NamedServer : IEquatable<NamedServer>
	{
		public string Name { get; }
		public string Link { get; }

		public NamedServer(string name, string uri)
		{
			if (name == null) throw new ArgumentNullException(nameof(name));
			if (uri == null) throw new ArgumentNullException(nameof(uri));
			Name = name;
			Link = uri;
		}

		public bool Equals(NamedServer server)
		{
		    // Both fields are non-null after construction; string.Equals compares ordinally and
		    // case-sensitively, so both must match exactly.
		    return server != null && this.Name.Equals(server.Name) && this.Link.Equals(server.Link);
		}
	}
}
