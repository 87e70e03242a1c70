/*
 * Renders the choices of one setting as text rows and puts a check mark on the row whose position
 * equals the setting's CurrentSelectedSetting. Rows are reused from convertView, so every call
 * sets or clears the mark.
 */
#region

using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Telladex;
using Telladex.Core;
using Telladex.Core.I18n;
using Telladex.Models;

#endregion

namespace SolbeNor
{
    public class SettingEntryAdapter : ArrayAdapter<KeyValuePair<string, I18nString>>
    {
        readonly Activity _context;
        readonly List<KeyValuePair<string, I18nString>> _values;
        private readonly SettingKindDict _setting;

        public SettingEntryAdapter(Activity ctx, SettingKindDict setting, List<KeyValuePair<string, I18nString>> vals) : base(ctx, Resource.Layout.SettingEntryItem, vals)
        {
            _context = ctx;
            _values = vals;
            _setting = setting;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var row = convertView;
            if (row == null)
            {
                row = _context.LayoutInflater.Inflate(Resource.Layout.SettingEntryItem, parent, false);
            }
            var label = (TextView) row.FindViewById(Resource.Id.tvSettingEntryItem);
            var hook = (ImageView) row.FindViewById(Resource.Id.ivSettingEntryItem);
            // Position is compared with the selected index, so _values must follow the order of
            // the setting's AvailableSettings, as SettingEntryListFragment supplies it.
            if (_setting.CurrentSelectedSetting == position)
            {
                hook.SetImageDrawable(ResourceGen.GetDrawableByName(CommonConsts.Images.HOOK));
            }
            else
            {
                // A recycled row could still carry the mark from another position, so it is
                // cleared here.
                hook.SetImageDrawable(null);
            }
            label.Text = _values[position].Value;
            return row;
        }

    }
}
