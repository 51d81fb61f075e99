/*
 * Lists recent servers for the sign-in screen, taking the item count and each row's display name
 * from a ServerListViewModel instead of the ArrayAdapter's own item list.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public class ServerListAdapter : ArrayAdapter<string>
    {
        private ServerListViewModel recentServersViewModel;

        /// <summary>
        /// The only place that sets recentServersViewModel, which Count and GetView both read, so
        /// instances should come from here.
        /// </summary>
        public static ServerListAdapter NewInstance(ServerListViewModel recentServersViewModel)
        {
            var instance = new ServerListAdapter(Application.Context, Resource.Layout.sign_in_choose_server_list_item, Resource.Id.sign_in_choose_server_list_item);
            instance.recentServersViewModel = recentServersViewModel;
            return instance;
        }

        public ServerListAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId)
        {

        }

        public override int Count => recentServersViewModel.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused and only its text is replaced; otherwise a new row is
            // inflated from the same layout.
            if (convertView == null)
            {
                convertView = ((LayoutInflater)Context.GetSystemService("layout_inflater")).Inflate(Resource.Layout.sign_in_choose_server_list_item, parent, false);
            }

            var item = convertView.FindViewById<TextView>(Resource.Id.sign_in_choose_server_list_item);
            item.Text = recentServersViewModel.GetServerDisplayName(position);

            return convertView;
        }

    }
}
