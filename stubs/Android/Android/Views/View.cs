// Stand-in for android.view.View and ViewGroup: the view tree with ids, tags, visibility, size and the listeners the app attaches.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		readonly Context _context;
		IOnClickListener _clickListener;
		EventHandler _click;

		public View(Context context)
		{
			_context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context)
		{
			ApplyAttributes(attrs);
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
		{
			ApplyAttributes(attrs);
		}

		/// <summary>The layout attributes the view was inflated with, if any.</summary>
		internal XmlAttributes Attributes { get; private set; }

		/// <summary>The attributes that place the view in its parent (a fragment's view: those of its &lt;fragment&gt; element).</summary>
		internal XmlAttributes LayoutAttributes { get; set; }

		internal void ApplyAttributes(IAttributeSet attrs)
		{
			Attributes = attrs as XmlAttributes;
			if (Attributes == null)
				return;
			LayoutAttributes = Attributes;
			Id = Attributes.Reference("id");
			switch (Attributes["visibility"])
			{
				case "gone":
					Visibility = ViewStates.Gone;
					break;
				case "invisible":
					Visibility = ViewStates.Invisible;
					break;
			}
		}

		/// <summary>True once a click listener or handler was set (a radio button from the start), or as set: the view then takes the taps itself.</summary>
		public bool Clickable { get; set; }

		/// <summary>True if a touch handler is set.</summary>
		internal bool HasTouchHandlers { get { return Touch != null; } }

		public View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>The context the view was made in; a view made from a bare handle has the application's.</summary>
		public Context Context { get { return _context ?? Application.Context; } }

		public Resources Resources { get { return Context.Resources; } }

		public int Id { get; set; }

		public Java.Lang.Object Tag { get; set; }

		public ViewStates Visibility { get; set; }

		public Drawable Background { get; set; }

		public OverScrollMode OverScrollMode { get; set; }

		/// <summary>While a shown view asks for it, the screen stays on.</summary>
		public bool KeepScreenOn { get; set; }

		public ViewGroup Parent { get; internal set; }

		public int Width { get; private set; }

		public int Height { get; private set; }

		public int MeasuredWidth { get; private set; }

		public int MeasuredHeight { get; private set; }

		/// <summary>The animation started last.</summary>
		public Animation Animation { get; private set; }

		public event EventHandler Click
		{
			add
			{
				_click += value;
				Clickable = true;
			}
			remove { _click -= value; }
		}

		public event EventHandler<TouchEventArgs> Touch;

		public void SetBackgroundResource(int resid)
		{
			Background = resid == 0 ? null : Resources.GetDrawable(resid);
		}

		/// <summary>Sets or (with null) removes the click listener, dropping the Click handlers too.</summary>
		public void SetOnClickListener(IOnClickListener l)
		{
			_clickListener = l;
			Clickable = true;
			if (l == null)
				_click = null;
		}

		/// <summary>Delivers a click to the listener and the Click handlers; false if there is none.</summary>
		public bool PerformClick()
		{
			OnPerformClick();
			var handlers = _click;
			_clickListener?.OnClick(this);
			handlers?.Invoke(this, EventArgs.Empty);
			return _clickListener != null || handlers != null;
		}

		/// <summary>Delivers a touch to the Touch handlers, else to OnTouchEvent.</summary>
		public bool DispatchTouchEvent(MotionEvent e)
		{
			var handlers = Touch;
			if (handlers != null)
			{
				var args = new TouchEventArgs(true, e);
				handlers(this, args);
				if (args.Handled)
					return true;
			}
			return OnTouchEvent(e);
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			return false;
		}

		public View FindViewById(int id)
		{
			return FindViewTraversal(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return FindViewById(id) as T;
		}

		internal virtual View FindViewTraversal(int id)
		{
			return Id == id ? this : null;
		}

		/// <summary>Asks for a redraw; the stand-in has no screen to draw on.</summary>
		public void Invalidate()
		{
		}

		/// <summary>Starts the animation; with no frames to show, it only ends, after its time.</summary>
		public void StartAnimation(Animation animation)
		{
			Animation = animation;
			animation.Start();
		}

		/// <summary>Places the view; a new size is reported to OnSizeChanged.</summary>
		public void Layout(int l, int t, int r, int b)
		{
			int oldw = Width, oldh = Height;
			Width = r - l;
			Height = b - t;
			if (Width != oldw || Height != oldh)
				OnSizeChanged(Width, Height, oldw, oldh);
		}

		public void Measure(int widthMeasureSpec, int heightMeasureSpec)
		{
			OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
		}

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		/// <summary>The texts the view draws itself (a view of the app that overrides OnDraw), for the device's screen.</summary>
		internal List<string> DrawnTexts()
		{
			var canvas = new Canvas();
			OnDraw(canvas);
			return canvas.Texts;
		}

		protected virtual void OnDetachedFromWindow()
		{
		}

		/// <summary>
		/// The layout pass after each message of the main thread over the shown views (not those
		/// gone): each is measured in the space its parent offers (all of it when it matches the
		/// parent, at most all of it when it wraps its content, its own size in dp or px) and
		/// placed, so the app's views hear of their size; lists ask their adapters for the rows.
		/// </summary>
		internal static void LayoutTree(View view, int width, int height)
		{
			if (view == null || view.Visibility == ViewStates.Gone)
				return;
			var attrs = view.LayoutAttributes;
			view.Measure(Spec(attrs?["layout_width"], width, view), Spec(attrs?["layout_height"], height, view));
			view.Layout(0, 0, view.MeasuredWidth, view.MeasuredHeight);
			view.OnLayoutPass();
			if (view is ViewGroup group)
				foreach (var child in System.Linq.Enumerable.ToArray(group.Children))
					LayoutTree(child, view.MeasuredWidth, view.MeasuredHeight);
		}

		static int Spec(string size, int available, View view)
		{
			if (size == null || size == "match_parent" || size == "fill_parent" || size == "0dp")
				return MeasureSpec.MakeMeasureSpec(available, MeasureSpecMode.Exactly);
			if (size == "wrap_content")
				return MeasureSpec.MakeMeasureSpec(available, MeasureSpecMode.AtMost);
			float scale = size.EndsWith("px") ? 1 : size.EndsWith("sp") ? view.Resources.DisplayMetrics.ScaledDensity : view.Resources.DisplayMetrics.Density;
			float.TryParse(size.Substring(0, size.Length - 2), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float n);
			return MeasureSpec.MakeMeasureSpec((int)(n * scale), MeasureSpecMode.Exactly);
		}

		internal virtual void OnLayoutPass()
		{
		}

		/// <summary>The state a view with an id keeps over its activity's recreation (a pager's page, a text field's text), as Android saves the view hierarchy.</summary>
		internal virtual object SaveState()
		{
			return null;
		}

		internal virtual void RestoreState(object state)
		{
		}

		internal static void SaveHierarchyState(View view, Dictionary<int, object> state)
		{
			if (view.Id != 0)
			{
				var s = view.SaveState();
				if (s != null)
					state[view.Id] = s;
			}
			if (view is ViewGroup group)
				foreach (var child in group.Children)
					SaveHierarchyState(child, state);
		}

		internal static void RestoreHierarchyState(View view, Dictionary<int, object> state)
		{
			if (view.Id != 0 && state.TryGetValue(view.Id, out var s))
				view.RestoreState(s);
			if (view is ViewGroup group)
				foreach (var child in System.Linq.Enumerable.ToArray(group.Children))
					RestoreHierarchyState(child, state);
		}

		/// <summary>What the view itself does on a click before its listeners hear of it (a check box toggles).</summary>
		internal virtual void OnPerformClick()
		{
		}

		/// <summary>Tells the view and its children that they left the window.</summary>
		internal virtual void DispatchDetachedFromWindow()
		{
			OnDetachedFromWindow();
		}

		public virtual void DestroyDrawingCache()
		{
		}

		public interface IOnClickListener : IJavaObject
		{
			void OnClick(View v);
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }

			public MotionEvent Event { get; }
		}

		/// <summary>Packs and unpacks a size with its mode, as Android does (mode in the top two bits).</summary>
		public static class MeasureSpec
		{
			const int ModeMask = 3 << 30;

			public static int GetSize(int measureSpec)
			{
				return measureSpec & ~ModeMask;
			}

			public static MeasureSpecMode GetMode(int measureSpec)
			{
				return (MeasureSpecMode)(measureSpec & ModeMask);
			}

			public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
			{
				return (size & ~ModeMask) | ((int)mode & ModeMask);
			}
		}
	}

	public class ViewGroup : View
	{
		readonly List<View> _children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		/// <summary>The children in drawing order.</summary>
		internal IReadOnlyList<View> Children { get { return _children; } }

		public void AddView(View child)
		{
			AddView(child, _children.Count);
		}

		/// <summary>Adds the child at index; a child may have one parent only, as on Android.</summary>
		internal void AddView(View child, int index)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			_children.Insert(index, child);
			child.Parent = this;
		}

		/// <summary>Takes the children off without telling them they left the window (a list recycling its rows).</summary>
		internal View[] DetachAllViews()
		{
			var children = _children.ToArray();
			_children.Clear();
			foreach (var child in children)
				child.Parent = null;
			return children;
		}

		internal void RemoveView(View child)
		{
			if (_children.Remove(child))
			{
				child.Parent = null;
				child.DispatchDetachedFromWindow();
			}
		}

		public void RemoveAllViews()
		{
			var children = _children.ToArray();
			_children.Clear();
			foreach (var child in children)
			{
				child.Parent = null;
				child.DispatchDetachedFromWindow();
			}
		}

		internal override void DispatchDetachedFromWindow()
		{
			foreach (var child in _children)
				child.DispatchDetachedFromWindow();
			base.DispatchDetachedFromWindow();
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (var child in _children)
			{
				var v = child.FindViewTraversal(id);
				if (v != null)
					return v;
			}
			return null;
		}
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 1073741824,
		AtMost = -2147483648,
	}

	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum OverScrollMode
	{
		Always = 0,
		IfContentScrolls = 1,
		Never = 2,
	}

	[Flags]
	public enum GravityFlags
	{
		Start = 8388611,
	}
}
