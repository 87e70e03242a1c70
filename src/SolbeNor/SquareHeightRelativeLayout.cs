/*
 * A RelativeLayout that measures itself from its height constraint in both directions, giving a
 * square sized by the height.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace SolbeNor
{
    public class SquareHeightRelativeLayout : RelativeLayout
    {
        public SquareHeightRelativeLayout(Context context) : base(context) => Initialize();
        public SquareHeightRelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) => Initialize();
        public SquareHeightRelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) => Initialize();

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Passing the height spec as the width spec makes the width follow the same size and
            // mode as the height.
            base.OnMeasure(heightMeasureSpec, heightMeasureSpec);
        }   

        private void Initialize()
        {
        }
    }
}
