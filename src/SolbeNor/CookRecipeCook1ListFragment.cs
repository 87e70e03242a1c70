/*
 * Shows the current instruction's first-part cooking steps as a numbered list. The adapter is
 * built in OnCreate and built again each time the shared PresentedCookItem raises its
 * persons-changed event, and the handler is removed in OnDestroy.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Telladex.Core.Cooking;

namespace SolbeNor
{
    public class CookRecipeCook1ListFragment : ListFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

			// Numbers come from the row position plus one, so the first step reads "1.".
			ListAdapter = new CookRecipeListAdapter(Activity, PresentedCookItem.Instance.Setup.CurrentInstruction.CookingStepsPart1, CookRecipeListAdapter.BulletType.NUMBER);
			PresentedCookItem.Instance.PresentedCookItemPersonsChanged +=HandleChange;
        }

		void HandleChange(object sender, CookSetup e)
		{
			// A new adapter fetches CookingStepsPart1 from the setup as it stands when the event
			// fires, not from the list read in OnCreate.
			ListAdapter =  new CookRecipeListAdapter(Activity, PresentedCookItem.Instance.Setup.CurrentInstruction.CookingStepsPart1, CookRecipeListAdapter.BulletType.NUMBER);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			// The event belongs to a singleton, so without this removal it would keep this
			// destroyed fragment alive and still call HandleChange on it.
			PresentedCookItem.Instance.PresentedCookItemPersonsChanged -=HandleChange;
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            //wichtig wegen der Farbe beim Animieren des öffnens oder schließens
            view.Background = new ColorDrawable(Color.White);
            return view;
        }
    }
}
