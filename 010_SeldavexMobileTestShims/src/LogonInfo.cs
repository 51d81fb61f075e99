/*
 * Plain data types for logon details: a server, port, security flag and user credentials. They
 * also hold the list of sites open to that user, with per-site permissions for sheet image caching
 * and commenting.
 */
using System.Collections.Generic;

namespace Seldavex.Mobile.Test.Shims
{
    public class LogonData
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public bool IsSecure { get; set; } = false;
        public string UserName { get; set; }
        public string UserDisplayName { get; set; }
        public string Password { get; set; }
        public List<SiteData> Sites { get; set; }

        public LogonData() { }
    }

    public class SiteData
    {
        public string SiteIdentifier { get; set; }
        public string SiteName { get; set; }
        public bool SheetImageCachingAllowed { get; set; }
        public bool CommentingAllowed { get; set; }

        public SiteData() { }
    }
}
