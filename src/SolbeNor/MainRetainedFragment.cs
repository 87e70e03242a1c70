/*
 * Keeps the update-dialog flag across activity recreation, because RetainInstance lets the same
 * instance outlive configuration changes.
 */
using Android.App;
using Android.OS;

namespace SolbeNor
{
    public class MainRetainedFragment : Fragment
    {

        public bool ShowUpdateAvailable { get; set; }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // retain this fragment
            RetainInstance = true;
        }
    }

}
