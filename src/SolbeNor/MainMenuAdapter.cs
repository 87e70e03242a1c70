/*
 * Renders the rows of the navigation menu: each MenuItem becomes a row with its title and an icon
 * looked up by name. The active-cook-process entry gets a red label. While a cook process runs,
 * the settings entry is drawn in the disabled style and has its click listener cleared.
 */
#region

using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Telladex;

#endregion

namespace SolbeNor
{
    public class MainMenuAdapter : ArrayAdapter<MenuItem>
    {
        readonly Activity _context;
        /// <summary>
        /// GetView indexes this list by position, so it must hold the same items in the same order
        /// as the list handed to the base adapter.
        /// </summary>
        readonly List<MenuItem> _values;

        public MainMenuAdapter(Activity ctx, List<MenuItem> vals) : base(ctx, Resource.Layout.MainMenuItem, vals)
        {
            _context = ctx;
            _values = vals;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Every row is inflated fresh rather than reusing convertView, because the red colour,
            // the disabled style and the cleared click handling set below are never undone.
            var row = _context.LayoutInflater.Inflate(Resource.Layout.MainMenuItem, parent, false);
            var label = (TextView) row.FindViewById(Resource.Id.txtSerial);
            var icon = (ImageView) row.FindViewById(Resource.Id.imgDevice);
            // if is first element
            if (_values[position].ID == Telladex.Core.CommonConsts.MenuItems.ACTIVE_COOK_PROCESS)
            {
                // set special color
                label.SetTextColor(_context.Resources.GetColor(Resource.Color.redInfo));
            }

            if (_values[position].ID == Telladex.Core.CommonConsts.MenuItems.SETTINGS)
            {
                // The cook state is read only when a row is drawn, so the settings style changes
                // only after the row is drawn again, for example when the fragment's LoadList
                // binds a new adapter.
                if (Telladex.Core.Cooking.Cook.Instance.CookProcessActive)
                {
                    label.SetTextAppearance(_context, Resource.Style.SettingEntryDisabled);
                    row.SetOnClickListener(null);
                }
            }
            label.Text = _values[position].MenuTitle;
            icon.SetImageDrawable(ResourceGen.GetDrawableByName(_values[position].MenuIconImagePath));

            return row;
        }
    }
}
