using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Telladex.Core.Cooking;

namespace SolbeNor
{
    /// <summary>
    /// Currently obsolete. Ingredients and preparation-instructions are combined in one ListView.
    /// If we really need a separate list ever we took this simple adapter.
    /// </summary>
    public class CookRecipePrepListFragment : ListFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

			ListAdapter = new CookRecipeListAdapter(Activity, PresentedCookItem.Instance.Setup.CurrentInstruction.PreparationSteps, CookRecipeListAdapter.BulletType.BULLET);
			// Rebuilt only on a person change; a settings change alone leaves this list as it is.
			PresentedCookItem.Instance.PresentedCookItemPersonsChanged +=HandleChange;
        }

		void HandleChange(object sender, CookSetup e)
		{
			// The old adapter is replaced without being disposed; it registers no handlers of its
			// own.
			ListAdapter = new CookRecipeListAdapter(Activity, PresentedCookItem.Instance.Setup.CurrentInstruction.PreparationSteps, CookRecipeListAdapter.BulletType.BULLET);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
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
