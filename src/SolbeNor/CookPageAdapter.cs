using System;
using System.Collections.Generic;

using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Telladex.Core;

namespace SolbeNor
{
	public class CookPageAdapter : FragmentStatePagerAdapter
	{
		List<Android.Support.V4.App.Fragment> _frags;
        Context _context;
        List<string> _pageTitles;

		/// <summary>
		/// Fragments and titles are matched by position; a length mismatch is only logged, and
		/// GetPageTitleFormatted throws for positions without a title.
		/// </summary>
		public CookPageAdapter(Android.Support.V4.App.FragmentManager fm, Context c, List<Android.Support.V4.App.Fragment> frags, List<string> pageTitles) : base(fm)
		{
			_frags = frags;
            _pageTitles = pageTitles;
            _context = c;
			if (_frags.Count != _pageTitles.Count)
                DebugPrinter.WriteLine("wrong titles");

		}

        public int SelectedPosition { get; set; }

        public int ScrollState { get; set; }

        public bool NeedTitleUpdate { get; set; }

        public List<Android.Support.V4.App.Fragment> Fragments
        {
            get
            {
                return _frags;
            }
        }

        /// <summary>
        /// Clears the caller's list itself, since the adapter holds the same list reference.
        /// </summary>
        public void ClearPages()
		{
			_frags.Clear();
			NotifyDataSetChanged();
		}


        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            string title = _pageTitles[position];


            var spannableStr = new Android.Text.SpannableString(title);

            int appearanceId;

            // The selected page gets its own text appearance, so titles must be rebuilt whenever
            // SelectedPosition changes.
            if (SelectedPosition == position)
            {
                appearanceId = Resource.Style.CookPageTitleTextSelected;
            }
            else
            {
                appearanceId = Resource.Style.CookPageTitleText;
            }

            spannableStr.SetSpan(new Android.Text.Style.TextAppearanceSpan(_context, appearanceId), 0, spannableStr.Length(), Android.Text.SpanTypes.ExclusiveExclusive);

            //NeedTitleUpdate is a really stupid hack.  its a poorly named flag that we use to prompt re-drawing
            //the page title.
            //The problem is that when a user slides on the pager, that doesn't automatically re-draw the page title, and more importantly,
            //the size of the page that the user moves towards is not known before the user slides, even if the page title is updated prior
            //to the slide being completed.  The effect is that without this hack, the size of the sliding page will be off when the user stops
            //sliding and the title size won't match up.
            if (ScrollState == ViewPager.ScrollStateDragging)
            {
                NeedTitleUpdate = true;
            }

            return spannableStr;
        }

		public override int Count
		{
			get
			{
				return _frags.Count;
			}
		}

		public override Android.Support.V4.App.Fragment GetItem(int position)
		{
			return _frags [position];
		}

	}
}
