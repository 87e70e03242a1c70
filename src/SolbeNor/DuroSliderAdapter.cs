/*
 * Shows one level of a DuroLibItem tree as a horizontal slider with a start arrow, the entries of
 * that level and an end padder. Clicks on a node with children descend into it, while the arrow or
 * the head entry goes back up. A leaf cook item is handed to PresentedCookItem, and CookActivity
 * is started. SetNewHead is the only place that rebuilds _currentSliderItems, and it writes the
 * node ID back to the fragment so that a rebuilt adapter reopens the same level.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Android.Support.V7;
using Android.Support.V7.Widget;
using Telladex.Models;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace SolbeNor
{
	public class DuroSliderAdapter : RecyclerView.Adapter
	{
		/// <summary>
		/// The node whose level is currently shown; it changes only through SetNewHead.
		/// </summary>
		TreeNode<DuroLibItem> _head;
		/// <summary>
		/// Snapshot of the displayed rows; after it is replaced, NotifyDataSetChanged must follow
		/// once the adapter is attached.
		/// </summary>
		List<TreeNode<DuroLibItem>> _currentSliderItems;
		Activity _hostActivity;
		RecyclerView _recyclerView;
		DuroSliderFragment _sliderFragment;

		/// <summary>
		/// Sentinel items; CurrentSliderItems wraps each one in a new parentless TreeNode on every
		/// rebuild.
		/// </summary>
		DuroLibItem _start = new DuroLibItem("", "start", "") { ViewType = (int)SliderItemViewType.START_PADDER_ARROW };
		DuroLibItem _end = new DuroLibItem("", "end", "") { ViewType = (int)SliderItemViewType.END_PADDER };

		#region constructor

		public DuroSliderAdapter(TreeNode<DuroLibItem> head, DuroSliderFragment f)
		{
			_head = head;

			_sliderFragment = f;
			_hostActivity = f.Activity;
			// The fragment's RecyclerView must already exist, because SetNewHead scrolls it.
			_recyclerView = f.RecyclerView;

			// -1 means no saved level; an ID that no longer exists under head falls back to the
			// root.
			if (f.CurrentNodeID == -1)
			{
				SetNewHead(_head);
			}
			else
			{
				TreeNode<DuroLibItem> tmpNode = _head.GetChildByTreeNodeID(f.CurrentNodeID);
				if (tmpNode == null)
				{
					SetNewHead(_head);
				}
				else
				{
					SetNewHead(tmpNode);
				}
			}
		}

		#endregion

		#region implementation

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			View v = null;

			switch ((SliderItemViewType)viewType)
			{
				case SliderItemViewType.CATEGORY:
					v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FragSliderElement, parent, false);
					break;

				case SliderItemViewType.SUBITEM:
					v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FragSliderSubItemElement, parent, false);
					break;

				case SliderItemViewType.START_PADDER_ARROW:
					v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FragSliderStartPadderArrow, parent, false);
					break;

				case SliderItemViewType.END_PADDER:
					v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FragSliderEndPadder, parent, false);
					break;

				// MAIN CATEGORIES VIEW
				default:
					v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FragSliderElement, parent, false);
					break;
			}

			// Every holder gets OnClick, padders included; OnClick tells them apart by ViewType.
			return new DuroSliderItemHolder(v, OnClick);
		}

		// applies the values shown in CurrentSliderItems to the ViewHolder
		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{	
			DuroSliderItemHolder h = holder as DuroSliderItemHolder;
			TreeNode<DuroLibItem> thisNode = _currentSliderItems [position];

			switch ((SliderItemViewType)thisNode.Item.ViewType)
			{
				case SliderItemViewType.START_PADDER_ARROW:
					// graphics handled in XML layout atm
					break;

				case SliderItemViewType.END_PADDER:
					
					// The start padder always precedes this item, so position-1 is valid; the
					// padder takes the colour matching the item before it.
					if (IsSubItem(_currentSliderItems[position-1])) {
						h.Layout.Background = _hostActivity.Resources.GetDrawable (Resource.Color.SliderEndPadderSub);
					} else {
						h.Layout.Background = _hostActivity.Resources.GetDrawable (Resource.Color.RedTransparentDisabled);
					}
					break;

				default:
					if (thisNode.IsFavoriteHead)
					{
						h.Icon.SetImageResource (Resource.Drawable.IconFavorite);
					}
					else
					{
						// the size shouldn't be changing device dependently
						int ownAssumedPixels;

						// 38% landscape
						if (Utils.CurrentOrientation == Android.Content.Res.Orientation.Landscape) {
							// The icon size is a fraction of the visible frame height: a height of
							// 1000 px gives 380 px in landscape and 250 px in portrait, used for
							// both sides.
							ownAssumedPixels = (int)(Utils.VisibleFrame (_hostActivity).Y * 0.38f);
						} else {
							// 25% portrait
							ownAssumedPixels = (int)(Utils.VisibleFrame (_hostActivity).Y * 0.25f);
						}

						Point p = new Point (ownAssumedPixels, ownAssumedPixels);

						// Cleared first so that a recycled holder doesn't show the previous node's
						// icon.
						h.Icon.SetImageDrawable (null);
						Utils.LoadDuroLibImg (thisNode.Item.IconPath, _hostActivity, h.Icon, p, false, true, true);
					}

					if (IsSubItem (thisNode))
					{
						// Leaves get only their first letter in upper case, and categories are
						// fully upper-cased.
						h.Title.Text = Telladex.Helpers.TextFormatter.FirstUpper (thisNode.Item.Caption);
					} 
					else
					{
						h.Title.Text = Telladex.Helpers.TextFormatter.Upper (thisNode.Item.Caption);
					}
					break;
			}

		}

		public override int ItemCount
		{
			get {
				return _currentSliderItems.Count;
			}
		}
			
		public override int GetItemViewType(int position) 
		{
			TreeNode<DuroLibItem> thisNode = _currentSliderItems [position];

			switch ((SliderItemViewType)thisNode.Item.ViewType)
			{
				case SliderItemViewType.START_PADDER_ARROW:
				case SliderItemViewType.END_PADDER:
					// Padders keep their own type. Other nodes become SUBITEM when they are leaves
					// that aren't the favorites head, and CATEGORY otherwise.
					return thisNode.Item.ViewType;

				default:
					if (IsSubItem(thisNode)) 
					{
						return (int)SliderItemViewType.SUBITEM;
					} 
					else 
					{
						return (int)SliderItemViewType.CATEGORY;
					}
			}

		}

		#endregion
			
		#region private

		public enum SliderItemViewType
		{
			CATEGORY = 0,
			SUBITEM = 1,
			START_PADDER_ARROW = 2,
			END_PADDER = 3,
		}

		private void OnClick(int position)
		{
			TreeNode<DuroLibItem> thisNode = _currentSliderItems [position];

			if (thisNode.Item.ViewType == (int)SliderItemViewType.START_PADDER_ARROW)
			{
				// At the root the arrow hides the whole slider through the fragment; below the
				// root it moves up one level.
				if (_head.IsRoot) 
				{					
					_sliderFragment.SliderVisibility (ViewStates.Gone);
				} 
				else 
				{
					SetNewHead (_head.Parent);
					NotifyDataSetChanged ();
				}

			} 
			else if (thisNode.Item.ViewType == (int)SliderItemViewType.END_PADDER)
			{
				// workaround for some only partially filled category
				return;
			} 
			else 
			{
				// Below the root, position 1 is the head itself (start, head, children…), so
				// tapping it goes up. At the root, position 1 is the first child.
				if (position == 1 && !_head.IsRoot)
				{
					SetNewHead (_head.Parent);
					NotifyDataSetChanged ();
				}
				else if (thisNode.Children != null && thisNode.Children.Count > 0)
				{
					SetNewHead (thisNode);
					NotifyDataSetChanged ();
				} 
				else 
				{
					Telladex.Core.DebugPrinter.WriteLine ("should open:" + thisNode.Item.Caption);

					// Leaves that aren't cook items only produce the debug line.
					if (thisNode.Item is DuroLibCookItem)
					{
						DuroLibCookItem cookItem = thisNode.Item as DuroLibCookItem;

						#region cooking menu stuff

						var intent = new Intent(_hostActivity, typeof(CookActivity));

						// When a cooking process is already running for this same item,
						// CookActivity is told to show that process.
						if (Telladex.Core.Cooking.Cook.Instance.CookProcessActive && cookItem == Telladex.Core.Cooking.Cook.Instance.CookSetup.CookItem)
							intent.PutExtra (CookActivity.INTENT_SHOW_PROCESS, true);

						// The item is passed through the shared PresentedCookItem singleton, not
						// through the intent.
						PresentedCookItem.Instance.SetUpComingCookItem (thisNode.Item.Kind, cookItem);

						_hostActivity.StartActivity (intent);

						#endregion
					} 
				}
			}
		} 

		/// <summary>
		/// At the root a position maps straight to a child. Below it, 0 is the head and n is child
		/// n-1.
		/// </summary>
		private TreeNode<DuroLibItem> GetTreeNode(int position)
		{
			TreeNode<DuroLibItem> node;

			// head is '...', add a dummy for an easier algorithm
			if (_head.IsRoot)
			{
				node = _head.Children [position];
			} 
			else 
			{
				// item 0 is upper directory, rest children
				if (position == 0) {
					node = _head;
				} 
				else {
					node = _head.Children [position-1];
				}

			}

			return node;
		}

		/// <summary>
		/// Builds a new list on every read. Example: root children [Fav (empty), A, B] give [start,
		/// A, B, end]. A head H with children [x, y] gives [start, H, x, y, end].
		/// </summary>
		List<TreeNode<DuroLibItem>> CurrentSliderItems
		{
			get 
			{
				var list = new List<TreeNode<DuroLibItem>>();

				list.Add(new TreeNode<DuroLibItem>(_start, null));

				if (_head.IsRoot)
				{
					// Expects the root to have at least one child, the first being the favorites
					// head, which is shown only when it has children.
					if (_head.Children [0].IsFavoriteHead && _head.Children [0].Children != null && _head.Children [0].Children.Count > 0) 
					{
						list.AddRange (_head.Children);
					}
					else
					{
						// the first entry is left out
						var rest = _head.Children.AsEnumerable ().Except (new List<TreeNode<DuroLibItem>> { _head.Children [0] });

						list.AddRange (rest);
					}
				}
				else
				{
					list.Add (_head);
					list.AddRange (_head.Children);
				}

				list.Add(new TreeNode<DuroLibItem>(_end, null));

				return list;
			} 

		}

		#region NAVIG & FILL

		private void SetNewHead(TreeNode<DuroLibItem> newHead)
		{
			_head = newHead;

			_currentSliderItems = CurrentSliderItems;

			_sliderFragment.CurrentNodeID = _head.TreeNodeID;

			// Position 1 is the first entry after the start padder.
			_recyclerView.SmoothScrollToPosition (1);
		}

		private bool IsSubItem(TreeNode<DuroLibItem> item)
		{
			// A node with a null or empty child list counts as a leaf, unless it is the favorites
			// head.
			return (item.Children == null || item.Children.Count == 0) && !item.IsFavoriteHead;
		}

		#endregion

		#endregion
	}
}
