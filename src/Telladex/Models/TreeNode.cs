using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Telladex.Models
{
    public class TreeNode<T> : IDisposable where T : DuroLibItem, IDisposable
    {
        #region Member

        /// <summary>
        /// Shared by every node of this T and only ever increases, so IDs are unique within the
        /// process; the increment is not thread-safe.
        /// </summary>
        private static int _idCounter = 0;

        #endregion

        #region C'tor

        /// <summary>
        /// Erstellt einen TreeNode und hängt ihn an den ParentNode an, falls vorhanden.
        /// </summary>
        public TreeNode(TreeNode<T> parent = null)
        {
            // The ID is assigned before the node is attached, so a parent never holds a child
            // without an ID.
            TreeNodeID = _idCounter++;
            if (parent != null)
            {
                Parent = parent;
                // Children stays null until the first child is attached, so leaf nodes have a null
                // list.
                if (Parent.Children == null)
                    Parent.Children = new List<TreeNode<T>>();
                Parent.Children.Add(this);
            }
        }

        /// <summary>
        /// Erstellt einen TreeNode mit Item.
        /// </summary>
        public TreeNode(T item, TreeNode<T> parent = null)
            : this(parent)
        {
            Item = item;
        }

        #endregion

        #region TreNode Properties

        /// <summary>
        /// Die ID des TreeNodes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _treeNodeID;
        public int TreeNodeID
        {
            get
            {
                return _treeNodeID;
            }
            set
            {
                _treeNodeID = value;
            }
        }

        /// <summary>
        /// Das ParentNode, ist null falls der TreeNode ein RootNode ist
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TreeNode<T> _parent;
        public TreeNode<T> Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        /// <summary>
        /// Das Item von TreeNode.        
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private T _item;
        public T Item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
            }
        }
        
        /// <summary>
        /// Gibt an ob der TreeNode ein Favoritenkopf ist. true => Ja, sonst false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isFavoriteHead;
        public bool IsFavoriteHead
        {
            get
            {
                return _isFavoriteHead;
            }
            set { _isFavoriteHead = value; }
        }

        /// <summary>
        /// Liste von Kind-Knoten.
        /// </summary>            
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<TreeNode<T>> _childList;
        public List<TreeNode<T>> Children
        {
            get
            {
                return _childList;
            }
            set
            {
                _childList = value;
            }
        }

        /// <summary>
        /// Gibt an ob der TreeNode ein RootNode ist.
        /// </summary>
        public bool IsRoot
        {
            get
            {
                if(Parent == null)
                    return true;
                return false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Entfernt den TreeNode aus der Kind-Liste des ParentNodes.
        /// </summary>
        public bool RemoveNode()
        {
            if (Parent != null)
            {
                // Only detaches the node from its parent; Parent itself is left pointing at the
                // old parent.
                Parent.Children.Remove(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sortiert die Kind-Knoten nach der Ordnungsnummer ihrer Items.
        /// </summary>
        public void OrderChildren()
        {
            // Throws if Children is null or if any child has a null Item.
            Children.Sort(CompareByOrderingNumber);
        }

        /// <summary>
        /// Sucht rekursiv den Kind-Knoten mit der angegebenen ID.
        /// </summary>
        public TreeNode<T> GetChildByTreeNodeID(int idToSearchFor)
        {
            // Searches only the descendants, never this node itself; returns null when no node has
            // the ID.
            return GetChild(this, idToSearchFor);
        }

        public void Dispose()
        {
            DisposeAllChildren(this);
        }

        /// <summary>
        /// Children that have their own children are handled by recursion, and the recursive call
        /// disposes their items too.
        /// </summary>
        private void DisposeAllChildren(TreeNode<T> parent)
        {
            if (parent.Children != null)
            {
                foreach (TreeNode<T> child in parent.Children)
                {
                    if (child.Children != null)
                        DisposeAllChildren(child);
                    else if (child.Item != null)
                        child.Item.Dispose();
                }
            }
            // The node's own item is disposed after all of its descendants.
            if (parent.Item != null)
                parent.Item.Dispose();
        }

        private TreeNode<T> GetChild(TreeNode<T> parent, int idToSearchFor)
        {
            if (parent.Children == null)
                return null;
            // Depth-first: a match in an earlier subtree wins over one in a later sibling.
            foreach (TreeNode<T> child in parent.Children)
            {
                if (child.TreeNodeID == idToSearchFor)
                    return child;
                if (child.Children != null)
                {
                    TreeNode<T> found = GetChild(child, idToSearchFor);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        private static int CompareByOrderingNumber(TreeNode<T> treeNode1, TreeNode<T> treeNode2)
        {
            return treeNode1.Item.OrderingNumber.CompareTo(treeNode2.Item.OrderingNumber);
        }

        #endregion
    }
}
