/*
 * Data holders for the server's endpoint list. Each ServerMethodUrl pairs a URL string, which must
 * not be null, with a flag for using SSL, and both values are fixed at construction.
 * ServerMethodList gathers one such entry per server operation: login and logout, projects, views,
 * workbooks, favorites, users and tags.
 */
namespace Seldavex.Mobile.Client.Http {
    using System;

    public sealed class ServerMethodUrl {
        public string Url {
            get;
            private set;
        }

        public bool UseSsl {
            get;
            private set;
        }

        public ServerMethodUrl(string url, bool useSsl) {
            if (url == null) {
                throw new ArgumentNullException("url");
            }

            Url = url;
            UseSsl = useSsl;
        }
    }

    /// <summary>
    /// Every entry has a public setter and starts as null, so any endpoint left unassigned stays
    /// null and callers have to check for it.
    /// </summary>
    public sealed class ServerMethodList {
        public ServerMethodUrl LoginUrl {
            get;
            set;
        }

        public ServerMethodUrl KerberosLoginUrl
        {
            get;
            set;
        }

        public ServerMethodUrl LogoutUrl
        {
            get;
            set;
        }

        public ServerMethodUrl ProjectsUrl {
            get;
            set;
        }

        public ServerMethodUrl ViewsUrl {
            get;
            set;
        }

        public ServerMethodUrl WorkbooksUrl {
            get;
            set;
        }

        public ServerMethodUrl FavoriteIdentifierListUrl {
            get;
            set;
        }

        public ServerMethodUrl SetFavoriteUrl {
            get;
            set;
        }

        public ServerMethodUrl WhoAmIUrl {
            get;
            set;
        }

        public ServerMethodUrl UsersUrl {
            get;
            set;
        }

        public ServerMethodUrl TagsUrl {
            get;
            set;
        }
    }
}
