using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Telladex.Helpers;

namespace SolbeNor
{
	/// <summary>
	/// Listadapter for <see cref="CookRecipePrepListFragment"/> and for ingredients and preparation in
	/// <see cref="CookRecipeIngrListFragment"/>
	/// </summary>
    public class CookRecipeListAdapter : ArrayAdapter<string>
    {
		/// <summary>
		/// Marker shown in front of every line: none, a bullet, or the position number.
		/// </summary>
		public enum BulletType
		{
			NONE,
			BULLET,
			NUMBER
		}

        readonly Activity _context;
        readonly List<string> _values;
		readonly BulletType _type;

		/// <summary>
		/// Initializes a new instance of the <see cref="SolbeNor.CookRecipeListAdapter"/> class.
		/// </summary>
		/// <param name="ctx">Activity.</param>
		/// <param name="vals">List of strings to show.</param>
		/// <param name="t">Type of bullet.</param>
		public CookRecipeListAdapter(Activity ctx, List<string> vals, BulletType t) : base(ctx, Resource.Layout.CookRecipeIngredientItemLine, vals)
        {
            _context = ctx;
            _values = vals;
			_type = t;
        }

		/// <summary>
		/// Get the view for the specified position
		/// </summary>
		/// <returns>The view.</returns>
		/// <param name="position">Position.</param>
		/// <param name="convertView">View to reuse if possible.</param>
		/// <param name="parent">Parent.</param>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.CookRecipeIngredientItemLine, parent, false);
            }
			var tvBullet = view.FindViewById<TextView>(Resource.Id.tvBullet);
			var tvText = view.FindViewById<TextView>(Resource.Id.tvSentence);

			switch (_type)
			{
			case BulletType.NONE:
				// Two spaces keep a blank marker column so lines still line up.
				tvBullet.Text = "  ";
				break;
			case BulletType.BULLET:
				tvBullet.Text = "•";
				break;
			case BulletType.NUMBER:
				// For example position 0 shows "1." and position 9 shows "10.".
				tvBullet.Text = (position + 1).ToString()+".";
				break;
			}
			// The bullet is set on every bind, so recycled views never keep another row's marker.
			tvText.Text = _values[position]; 
            return view;
        }
    }
}
