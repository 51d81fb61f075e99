/*
 * Lists the sites offered by a SiteSelectionViewModel and sends the tapped site back to it. A tap
 * shows a spinner in that row and disables the list until UpdateSiteSelectionViewModel delivers a
 * new model. The new model's sites are loaded into the same list and adapter, and the pending
 * cleanup then hides the spinner. Back handling passes through the view model's Back and lets the
 * activity continue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using R = Seldavex.Mobile.Resources;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.ViewModel;
using AFragment = Android.Support.V4.App.ListFragment;

namespace Seldavex.Mobile.Android.SignIn
{
    public class SlimChooseSiteFragment : AFragment
    {
        private IDisposable backClickSubscription = Disposable.Empty;

        private ImageView backIcon;
        private ISlimChooseSiteFragmentContainer container;
        private SiteSelectionViewModel viewModel;
        private ArrayAdapter<Site> siteListAdapter;
        private List<Site> siteList;

        protected IBaseActivityCallbacks activityCallback;

        /// <summary>
        /// Does nothing until a row is tapped. It then hides that row's spinner, re-enables the
        /// list and resets itself to a no-op, so a second call changes nothing.
        /// </summary>
        private Action cleanUpSpinningProgressBar = () => { };

        protected BannerManager BannerManager => activityCallback.BannerManager;

        #region Android Lifecycle

        /// <summary>
        /// The obsolete Activity overload also runs the helper, so the checks happen whichever
        /// overload the platform calls.
        /// </summary>
        [Obsolete]
        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            OnAttachHelper(activity);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            OnAttachHelper(context);
        }

        private void OnAttachHelper(Context context)
        {
            activityCallback = context as IBaseActivityCallbacks;
            container = context as ISlimChooseSiteFragmentContainer;
            // Both interfaces are required; a context lacking either one makes attaching throw.
            if (activityCallback == null || container == null)
            {
                throw new ArgumentException("context");
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstance)
        {
            return inflater.Inflate(Resource.Layout.sign_in_choose_site_fragment, container, false);
        }
  
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            viewModel = container.GetSiteSelectionViewModel();
            // With no view model the container is reset and an empty list is still created, so the
            // adapter below always gets a list.
            if (viewModel == null)
            {
                container.Reset();
                siteList = Enumerable.Empty<Site>().ToList();
            }
            else
            {
                siteList = viewModel.Sites.ToList();
            }

            siteListAdapter = new ArrayAdapter<Site>(Activity, Resource.Layout.sign_in_choose_site_list_item, Resource.Id.sign_in_choose_site_item_name, siteList);
            this.ListAdapter = siteListAdapter;
            // A freshly created view has no row spinner, so any cleanup left from an earlier view
            // is dropped.
            cleanUpSpinningProgressBar = () => { };

            backIcon = view.FindViewById<ImageView>(Resource.Id.sign_in_choose_site_fragment_back_icon);
            backClickSubscription = Observable.FromEventPattern(
                    handler => backIcon.Click += handler,
                    handler => backIcon.Click -= handler)
                    .Subscribe(_ => Activity?.OnBackPressed());
        }
       
        public override void OnDestroyView()
        {
            backClickSubscription.Dispose();
            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribed only between OnResume and OnPause, so a paused fragment never reacts to
            // the back key.
            activityCallback.BackKeyPressed += OnBackPressed;
        }

        public override void OnPause()
        {
            activityCallback.BackKeyPressed -= OnBackPressed;
            base.OnPause();
        }

        #endregion

        public void OnBackPressed(object sender, BackKeyPressedEventArgs args)
        {
            viewModel?.Back();
            
            // Left unhandled so the activity still performs its own back navigation after the view
            // model is told.
            args.IsHandled = false;
        }

        public void UpdateSiteSelectionViewModel(SiteSelectionViewModel newViewModel)
        {
            viewModel = newViewModel;

            // The adapter itself is refilled with the new sites. The spinner is cleared
            // only after the new sites are shown.
            siteList.Clear();
            // The backing list and the adapter are both refilled from the new model.
            // NotifyDataSetChanged redraws the rows before the spinner cleanup runs.
            siteList.AddRange(viewModel.Sites);
            siteListAdapter.Clear();
            foreach (var site in siteList)
            {
                siteListAdapter.Add(site);
            }
            siteListAdapter.NotifyDataSetChanged();
            cleanUpSpinningProgressBar();
        }

        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            // The spinner is looked up inside the tapped row, so only that row shows progress.
            var progresBar = v.FindViewById<ProgressBar>(Resource.Id.sign_in_choose_site_item_progress);

            progresBar.Visibility = ViewStates.Visible;
            ListView.Enabled = false;
            cleanUpSpinningProgressBar = () =>
            {
                progresBar.Visibility = ViewStates.Invisible;
                ListView.Enabled = true;
                cleanUpSpinningProgressBar = () => {};
            };
 
            // The position indexes viewModel.Sites, the same sequence siteList was built from.
            viewModel?.SetResult(viewModel.Sites[position]);

            Analytics.Instance.Track(Marker.SiteSelected, "Action", "AtLogon");
        }
    }
}
