/*
 * Renders each main setting as a row with its kind title, its current value title and its icon,
 * reusing recycled rows. Because a row can be reused for another setting, every call first
 * restores the default style and divider and then applies rules by setting type. The stove type,
 * stove levels and device rows hide the divider. Stove levels, stove boost and pot size rows use
 * the enabled style and a transparent icon. When the repository's stove type is gas, levels and
 * boost rows switch to the disabled style with no click listener. The disableDivider flag hides
 * the divider on every row.
 */
#region

using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Telladex;
using Telladex.Core.Settings;
using Telladex.DataAccess;
using Telladex.Models;

#endregion

namespace SolbeNor
{
    public class SettingsAdapter : ArrayAdapter<SettingKindDict>
    {
        readonly Activity _context;
        readonly List<SettingKindDict> _values;
        /// <summary>
        /// When true, the last step of GetView hides the divider on every row, whatever the setting
        /// type.
        /// </summary>
        bool _disableDivider;

        public SettingsAdapter(Activity ctx, List<SettingKindDict> vals, bool disableDivider = false)
            : base(ctx, Resource.Layout.SettingsItem, vals)
        {
            _context = ctx;
            _values = vals;
            _disableDivider = disableDivider;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var row = convertView;
            if (row == null)
            {
                row = _context.LayoutInflater.Inflate(Resource.Layout.SettingsItem, parent, false);
            }
            var label = row.FindViewById<TextView>(Resource.Id.settingsItemLabel);
            var description = row.FindViewById<TextView>(Resource.Id.settingsItemDescription);
            var icon = row.FindViewById<ImageView>(Resource.Id.imgDevice);
            label.Text = _values[position].KindTitle;
            description.Text = _values[position].ValueTitle;
            icon.SetImageDrawable(ResourceGen.GetDrawableByName(_values[position].KindImagePath));
            // The default style and click handling are reset on every call so that recycled rows
            // do not keep a disabled or enabled style, nor take the taps of a disabled row.
            label.SetTextAppearance(_context, Resource.Style.SettingEntry);
            row.Clickable = false;

            var item = _values[position];
            if (item is StoveType || item is StoveLevels || item is TelladexDevice)
            {
                View devider = row.FindViewById<View>(Resource.Id.devider);
                devider.Visibility = ViewStates.Invisible;
            }
            else
                row.FindViewById<View>(Resource.Id.devider).Visibility = ViewStates.Visible;

            if (item is StoveLevels || item is StoveBoost || item is SettingPotSize)
            {
                label.SetTextAppearance(_context, Resource.Style.SettingEntryEnabled);
                // Replaces the kind icon with the transparent colour resource, so these rows show
                // no icon.
                icon.SetImageResource(Android.Resource.Color.Transparent);
            }

            // This runs after the enabled-style step, so for a gas stove the disabled style wins.
            // For example, a StoveBoost row first gets SettingEntryEnabled and then
            // SettingEntryDisabled.
            if (item is StoveLevels || item is StoveBoost)
                if ((DM_Control.StoveKind)TelladexRepository.Instance.StoveType == DM_Control.StoveKind.Gas)
                {
                    label.SetTextAppearance(_context, Resource.Style.SettingEntryDisabled);
                    row.SetOnClickListener(null);
                }
            // Applied last so it overrides the divider visibility set by the type checks above.
            if (_disableDivider)
            {
                View devider = row.FindViewById<View>(Resource.Id.devider);
                devider.Visibility = ViewStates.Invisible;
            }

            return row;
        }
    }
}
