/*
 * Holds an ordered list of (display label, ServerUri) pairs and lets the view read labels and URIs
 * by index. SelectServer pushes the URI at an index to ServerSelected subscribers. Indexes are not
 * checked here and go straight to the list indexer.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel
{
    public class ServerListViewModel
    {
        /// <summary>
        /// Protected so that subclasses can replace the list; Count and the getters read the
        /// current list on each call.
        /// </summary>
        protected IReadOnlyList<Tuple<string, ServerUri>> serverList;
        private readonly ISubject<ServerUri> serverSelectedSubject = new Subject<ServerUri>();

        public ServerListViewModel(IReadOnlyList<Tuple<string,ServerUri>> servers)
        {
            if(servers == null)
                throw new ArgumentNullException("servers");

            serverList = servers;
        }

        public IObservable<ServerUri> ServerSelected
        {
            get
            {
                return serverSelectedSubject.AsObservable();
            }
        }

        public int Count
        {
            get
            {
                return serverList.Count;
            }
        }

        public void SelectServer(int index)
        {
            serverSelectedSubject.OnNext(GetServerUri(index));
        }

        public string GetServerDisplayName(int index)
        {
            return serverList[index].Item1;
        }

        public ServerUri GetServerUri(int index)
        {
            return serverList[index].Item2;
        }
    }
}
