/*
 * Follows the same pattern as the part-one list, but for the current instruction's third-part
 * cooking steps, shown with a blank two-space bullet instead of a number. The adapter is replaced
 * whenever the persons-changed event fires.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Telladex.Core.Cooking;

namespace SolbeNor
{
    public class CookRecipeCook3ListFragment : ListFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

			ListAdapter = new CookRecipeListAdapter(Activity, PresentedCookItem.Instance.Setup.CurrentInstruction.CookingStepsPart3, CookRecipeListAdapter.BulletType.NONE);
			PresentedCookItem.Instance.PresentedCookItemPersonsChanged +=HandleChange;
        }

		void HandleChange(object sender, CookSetup e)
		{
			// Building a new adapter reads CookingStepsPart3 from the setup again at event time,
			// so the rows show whatever the setup holds after the change.
			ListAdapter =  new CookRecipeListAdapter(Activity, PresentedCookItem.Instance.Setup.CurrentInstruction.CookingStepsPart3, CookRecipeListAdapter.BulletType.NONE);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			// This mirrors the subscription in OnCreate; without it the singleton would still
			// reference this fragment after it is destroyed.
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
