/*
 * Holds the update screen's state in a fragment kept alive across configuration changes, so
 * UpdateActivity can find it again by tag after recreation and continue with the same flags and
 * status text.
 */
using Android.App;
using Android.OS;


namespace SolbeNor
{
	//http://developer.xamarin.com/guides/android/application_fundamentals/fragments/retaining_a_fragment/
	public class UpdateRetainedFragment : Fragment
	{
		public bool DidStartUpdate { get; set; }
		public bool UpdateDone { get; set; }
		public string StatusText { get; set; }
		public bool DidPromptError { get; set; }

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Retain this fragment across configuration changes.
			RetainInstance = true;
		}

	}
}
