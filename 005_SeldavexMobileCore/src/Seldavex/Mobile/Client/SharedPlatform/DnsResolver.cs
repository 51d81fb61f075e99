using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client.SharedPlatform
{
	/// <summary>
	/// Resolves host names through the system resolver; two hosts match when their names are equal
	/// or when they share an address.
	/// </summary>
	public sealed class DnsResolver : IDnsResolver
	{
		public string ResolveHost(string host)
		{
			return Resolve(host).FirstOrDefault()?.ToString();
		}

		public bool HostsMatch(string hostA, string hostB)
		{
			if (string.Equals(hostA, hostB, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			return Resolve(hostA).Intersect(Resolve(hostB)).Any();
		}

		private static IPAddress[] Resolve(string host)
		{
			if (string.IsNullOrEmpty(host))
			{
				return new IPAddress[0];
			}

			try
			{
				return Dns.GetHostAddresses(host);
			}
			catch (SocketException)
			{
				return new IPAddress[0];
			}
		}
	}
}
