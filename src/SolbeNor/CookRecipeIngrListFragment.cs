/*
 * Hosts the ingredient adapter and replaces it whenever the shared PresentedCookItem reports a
 * persons or settings change, so the header and ingredient rows are rebuilt from the current
 * instruction.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Telladex.Core.Cooking;

namespace SolbeNor
{
    public class CookRecipeIngrListFragment : ListFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ListAdapter = new CookRecipeIngrAdapter(Activity, PresentedCookItem.Instance.Setup.CurrentInstruction.Ingredients);
			//Event kommt, wenn eine Personenzahl geändert wird (von Person-Buttons oder TimeAmount/ Liefert neue Temperatur/ Duration etc.
			PresentedCookItem.Instance.PresentedCookItemPersonsChanged +=HandleChange;
			// Both events share one handler, so either change rebuilds the whole adapter.
			PresentedCookItem.Instance.PresentedCookItemSettingsChanged +=HandleChange;
        }

        void HandleChange(object sender, CookSetup e)
        {
			// Disposing the old adapter first detaches the handlers it put on its header views.
			// The Handle check skips an adapter whose Java peer is already gone.
			if(ListAdapter!=null && ListAdapter.Handle!=System.IntPtr.Zero)ListAdapter.Dispose();
			ListAdapter = new CookRecipeIngrAdapter(Activity, PresentedCookItem.Instance.Setup.CurrentInstruction.Ingredients);
        }

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			PresentedCookItem.Instance.PresentedCookItemPersonsChanged -=HandleChange;
			PresentedCookItem.Instance.PresentedCookItemSettingsChanged -=HandleChange;
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            //wichtig wegen der Farbe beim Animieren des öffnens oder schließens
            view.Background = new ColorDrawable(Color.White);

            return view;
        }

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
			// Lets focusable children, such as the header's radio buttons, take focus instead of
			// the row as a whole.
			ListView.ItemsCanFocus = true;
		}
    }
}
