/*
 * Searches the library tree held by DuroLib. SearchForCaption walks the cook-times branch and then
 * the recipes branch, collecting cook items whose own caption or whose parent's caption contains
 * the term. SearchForID walks only the cook-times branch, checking leaf IDs and the variants of
 * cook items, and uses a shared flag to stop recursing after the first match.
 */
using System;
using System.Collections.Generic;
using Telladex.Models;

namespace Telladex.Core
{
    public sealed class DuroSearch
    {
        /// <summary>
        /// Every caption search and LastResult return this one list, so a caller holding it sees it
        /// emptied and refilled by the next SearchForCaption.
        /// </summary>
        List<DuroLibItem> _results = new List<DuroLibItem>();
		Boolean _abortSearchForID = false;

        private DuroSearch()
        {
        }

        public static DuroSearch Instance
        {
            get { return _instance; }
        }

        public List<DuroLibItem> LastResult
        {
            get { return _results; }
        }

        public List<DuroLibItem> SearchForCaption(String term)
        {
            _results.Clear();

            // A null or whitespace term adds nothing, so an empty list is returned.
            if (!String.IsNullOrWhiteSpace(term))
                SearchLibItems(DuroLib.Instance.CookTimesHead(), term);

            if (!String.IsNullOrWhiteSpace(term))
                SearchLibItems(DuroLib.Instance.RecipesHead(), term);

            return _results;
        }

        /// <summary>
        /// Matching is an ordinal, case-insensitive substring test. A branch whose caption matches
        /// adds its direct cook-item children and is not searched deeper; a branch that does not
        /// match is searched recursively. Example: term "pas" on a branch captioned "Pasta" adds
        /// every cook item directly under it, even ones whose captions lack "pas".
        /// </summary>
        private void SearchLibItems(TreeNode<DuroLibItem> parent, String term)
        {
            foreach (TreeNode<DuroLibItem> node in parent.Children)
            {
                // Favorite heads and everything under them are skipped.
                if (node.IsFavoriteHead)
                {
                    continue;
                }

                if (node.Children != null)
                {
                    if (node.Item.Caption.IndexOf(term, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        foreach (TreeNode<DuroLibItem> n in node.Children)
                        {
                            if (n.Item is DuroLibCookItem)
                                _results.Add(n.Item);
                        }
                    }
                    else
                    {
                        SearchLibItems(node, term);
                    }
                }
                else
                {
                    if (node.Item.Caption.IndexOf(term, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        if (node.Item is DuroLibCookItem)
                            _results.Add(node.Item);
                    }
                }
            }
        }

		public DuroLibItem SearchForID(String id)
		{
			_abortSearchForID = false;
			DuroLibItem result = null;

			if (!String.IsNullOrWhiteSpace(id))
				SearchLibItemsForID(ref result, DuroLib.Instance.CookTimesHead(), id);

			return result;
		}

		/// <summary>
		/// Only leaves are compared, never a branch's own ID. The first match sets the flag, and
		/// every recursive call made after that returns before its loop.
		/// </summary>
		private void SearchLibItemsForID(ref DuroLibItem result, TreeNode<DuroLibItem> parent, String id)
		{
			if (_abortSearchForID) return;

			foreach (TreeNode<DuroLibItem> node in parent.Children)
			{
				if (node.Children != null)
					SearchLibItemsForID(ref result, node, id);
				else
				{
					if (node.Item.ID.Equals (id))
					{
						result = node.Item;
						_abortSearchForID = true;
						return;
					}

					if (node.Item is DuroLibCookItem)
					{
						DuroLibCookItem cookItem = (DuroLibCookItem)node.Item;

						foreach (var variant in cookItem.Variants)
						{
							if (variant.ID.Equals (id))
							{
								result = variant;
								_abortSearchForID = true;
								return;
							}
						}
					}
				}
			}
		}

        private static DuroSearch _instance = new DuroSearch();
    }
}
