/*
 * Shows the main menu in a ListFragment and opens the screen for the tapped entry. LoadList takes
 * the repository's menu items and adds an active-cook-process entry at the top while a cook
 * process runs, or removes it otherwise. It then binds a new MainMenuAdapter. OnCreate subscribes
 * to the cook's CookActive event and the language setting's SettingChanged event, and OnDestroy
 * unsubscribes from both. The handlers run their work on the UI thread and do nothing once the
 * fragment has no activity. A tap stores the chosen item's ID, and HandleDrawerClosed then turns
 * that ID into an activity or a web page.
 */
#region

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using System;
using Telladex.Core;
using Telladex.Core.Cooking;
using Telladex.Core.I18n;
using Telladex.DataAccess;
using System.Net.Http;
using System.Collections.Generic;
using Telladex.Core.Settings;
using Telladex.Models;

#endregion

namespace SolbeNor
{
    public class MainMenuListFragment : ListFragment
    {
        MainMenuAdapter _adapter;
        
        /// <summary>
        /// Written in OnListItemClick just before HandleDrawerClosed reads it in its switch, so
        /// that order must be kept.
        /// </summary>
        Telladex.Core.CommonConsts.MenuItems chosenItem;
        /// <summary>
        /// Looked up on every click and must be set before HandleDrawerClosed runs, because that
        /// method dereferences it first thing.
        /// </summary>
        DrawerLayout drawerLayout;
        List<Telladex.MenuItem> _list;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LoadList();
            Cook.Instance.CookActive += HandleCookActive;
            TelladexRepository.Instance.Language.SettingChanged += HandleSettingChanged;
        }

        void HandleCookActive(object sender, bool e)
        {
            
            if (Activity != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    // The list is rebuilt rather than just redrawn, because a change in cook state
                    // adds or removes a row.
                    LoadList();
                });
            }
        }

        void HandleSettingChanged(object sender, KeyValuePair<string, string> e)
        {
            if (Activity != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    // Only redraws the existing rows so that titles and icons are read again; the
                    // list itself keeps its entries.
                    _adapter.NotifyDataSetChanged();
                });
            }
        }
        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Cook.Instance.CookActive -= HandleCookActive;
            TelladexRepository.Instance.Language.SettingChanged -= HandleSettingChanged;
        }

        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            base.OnListItemClick(l, v, position, id);
            // The position is looked up in the repository's MenuItems rather than in _list. The
            // two agree only while they hold the same entries in the same order, including the
            // entry LoadList may put at index 0.
            chosenItem = TelladexRepository.Instance.MenuItems[position].ID;

            drawerLayout = Activity.FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            // Called directly with null arguments, so navigation starts at once instead of waiting
            // for a DrawerClosed event.
            HandleDrawerClosed(null, null);
        }


        void LoadList()
        {
            if (Cook.Instance.CookProcessActive)
            {
                _list = TelladexRepository.Instance.MenuItems;
                // Index 0 is read without a guard, so the menu list must not be empty. The check
                // keeps repeated CookActive events from adding the entry twice: after a second
                // event with the process still active, _list[0] is already that entry and nothing
                // is inserted.
                if (_list[0].ID != Telladex.Core.CommonConsts.MenuItems.ACTIVE_COOK_PROCESS)
                {
                    _list.Insert(0, new Telladex.MenuItem(new I18nString(Texts.General.CookProcess, "Mein Kochprozess"), Telladex.Core.CommonConsts.Images.Menu.ACTIVE_COOK_PROCESS, Telladex.Core.CommonConsts.MenuItems.ACTIVE_COOK_PROCESS));
                }
            }
            else
            {
                _list = TelladexRepository.Instance.MenuItems;
                if (_list[0].ID == Telladex.Core.CommonConsts.MenuItems.ACTIVE_COOK_PROCESS)
                {
                    // Drops the entry added above once no cook process is active.
                    _list.RemoveAt(0);
                }
            }
            // A new adapter is bound on every load, since the row count may have changed.
            _adapter = new MainMenuAdapter(Activity, _list);
            ListAdapter = _adapter;
        }
        void HandleDrawerClosed(object sender, DrawerLayout.DrawerClosedEventArgs e)
        {
            // Removing a handler that was never added leaves the event unchanged, so this line is
            // harmless when the method is called directly.
            drawerLayout.DrawerClosed -= HandleDrawerClosed;

            Intent intent;
            // An ID with no matching case starts nothing.
            switch (chosenItem)
            {
                case Telladex.Core.CommonConsts.MenuItems.COOK_MANUAL:
                    intent = new Intent(Activity, typeof(CookActivity));
                    // The shared upcoming cook item is set to manual kind with no item before
                    // CookActivity is requested.
                    PresentedCookItem.Instance.SetUpComingCookItem(CookKind.MANUAL, null);
                    StartActivity(intent);
                    break;
                case Telladex.Core.CommonConsts.MenuItems.SETTINGS:
                    intent = new Intent(Activity, typeof(SettingsActivity));
                    StartActivity(intent);
                    break;
                case Telladex.Core.CommonConsts.MenuItems.INFO:
                    intent = new Intent(Activity, typeof(InfoActivity));
                    StartActivity(intent);
                    break;
                case Telladex.Core.CommonConsts.MenuItems.SEARCH:
                    intent = new Intent(Activity, typeof(SearchActivity));
                    StartActivity(intent);
                    break;
                case Telladex.Core.CommonConsts.MenuItems.WEB:
                    // Opens the URL from the general texts in whatever app handles a view intent
                    // for it.
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Telladex.Core.I18n.Texts.General.LorriTorURL()));
                    StartActivity(intent);
                    break;
                case Telladex.Core.CommonConsts.MenuItems.ACTIVE_COOK_PROCESS:
                    intent = new Intent(Activity, typeof(CookActivity));
                    // Unlike the manual entry, these two extras ask CookActivity to load the item
                    // currently being cooked and to show its progress.
                    intent.PutExtra(CookActivity.INTENT_LOAD_CURRENT_COOKED_ITEM, true);
                    intent.PutExtra(CookActivity.INTENT_SHOW_PROCESS, true);
                    StartActivity(intent);
                    break;
            }
        }
    }
}
