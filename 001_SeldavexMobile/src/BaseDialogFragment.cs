/*
 * Dialog fragment base whose Show does nothing when the manager already holds a fragment under
 * that tag, so repeated calls cannot stack duplicate dialogs.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

namespace Seldavex.Mobile
{
    public abstract class BaseDialogFragment : DialogFragment
    {
        public override void Show(FragmentManager manager, string tag)
        {
            if(manager.FindFragmentByTag(tag) == null)
            {
                base.Show(manager, tag);
            }
        }
    }
}
