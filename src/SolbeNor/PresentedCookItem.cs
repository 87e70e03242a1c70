/*
 * Keeps one shared record of the cook item on screen and builds the page set for it.
 * SetUpComingCookItem only stores a kind and an item. SetupFragments takes a CookSetup, moves the
 * SettingChanged and VariantChanged subscriptions from the previous setup to the new one, and
 * applies any preselected variant, persons or filling. It then builds a CookPageAdapter whose tabs
 * depend on the setup kind, reusing fragments that are still alive through weak references.
 * Changes are passed on through three events, and SetupActivity sets the detail activity's title
 * and background image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telladex.Core;
using Telladex.Core.Cooking;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Widget;
using Android.Content.Res;
using Telladex.Core.Utils;
using Android.OS;
using Android.App;
using Android.Graphics.Drawables;
using Telladex.Models;
using Telladex.Core.I18n;

namespace SolbeNor
{
    /// <summary>
    /// Presents the currently selected cooking item details
    /// Accessed via the singleton Instance.
    /// </summary>
    public class PresentedCookItem
    {
        /// <summary>
        /// According CookSetup to allow the MainActivity and all CooKSetupFragments
        /// to manage the CookSetup and act on changes
        /// </summary>
        CookSetup _cookSetup;

        /// <summary>
        /// Kind of currently selected Cooking
        /// </summary>
        CookKind _upComingCookKind;

        /// <summary>
        /// Cooking item as selected by user
        /// </summary>
        DuroLibCookItem _upComingCookItem;

        /// <summary>
        /// Event for tracking fragment changes
        /// </summary>
        public event EventHandler<CookSetup> PresentedCookItemChanged = delegate {};
        /// <summary>
        /// Raised from HandleSettingChanged each time the current setup reports a setting change,
        /// carrying the current setup rather than the sender.
        /// </summary>
        public event EventHandler<CookSetup> PresentedCookItemSettingsChanged = delegate {};
        /// <summary>
        /// Raised only by PersonChange; persons preselected in SetupFragments are announced through
        /// PresentedCookItemChanged instead.
        /// </summary>
        public event EventHandler<CookSetup> PresentedCookItemPersonsChanged = delegate {};

        /// <summary>
        /// Singleton for convenient access
        /// </summary>
        static PresentedCookItem _instance = new PresentedCookItem();
        /// <summary>
        /// The one instance is created with the class, so its setup and upcoming item stay null
        /// until SetupFragments and SetUpComingCookItem are called.
        /// </summary>
        public static PresentedCookItem Instance { get { return _instance; } }


        /// <summary>
        /// Null until the first SetupFragments call; PersonChange and the two change handlers read
        /// it and expect it to be set.
        /// </summary>
        public CookSetup Setup { get { return _cookSetup; } }
        public CookKind UpComingCookKind { get { return _upComingCookKind; } }
        public DuroLibCookItem UpComingCookItem { get { return _upComingCookItem; } }

        // Setup single instance
        private PresentedCookItem()
        {
        }


        /// <summary>
        /// Sets the coming cook item
        /// </summary>
        public void SetUpComingCookItem(CookKind kind, DuroLibCookItem cookItem)
        {
            // Only stored: no event is raised, and the current setup and its pages are left as
            // they are.
            _upComingCookKind = kind;
            _upComingCookItem = cookItem;
        }


        // Registered fragments on activity recreation
        WeakReference<CookManualListFragment> _manualFrag;
        /// <summary>
        /// Weak references let a fragment be collected once nothing else holds it. While it is
        /// still alive, the next SetupFragments call puts that same instance into the new adapter
        /// instead of creating another.
        /// </summary>
        WeakReference<CookSingleIngrListFragment> _singleIngrFrag;
        WeakReference<CookSinglePrepListFragment> _singlePrepFrag;
        WeakReference<CookRecipeIngrListFragment> _recipeIngrFrag;
        WeakReference<CookRecipePrepListFragment> _recipePrepFrag;
        WeakReference<CookRecipeCook1ListFragment> _recipeCook1Frag;
        WeakReference<CookRecipeCook3ListFragment> _recipeCook3Frag;
        /// <summary>
        /// The process fragment reference is shared by the recipe, single and manual branches, so
        /// one live instance can serve whichever kind is set up next.
        /// </summary>
        WeakReference<CookProcessFragment> _processFrag;

        /// <summary>
        /// Setups a new fragment set
        /// </summary>
        public void SetupFragments(Activity a, Android.Support.V4.App.FragmentManager fm, CookSetup setup, out CookPageAdapter cpa, out int cookProcessPageID, int preselectVariant = -1, int preselectAmount = -1, int preselectPersons = -1)
        {
            // release from old
            if (_cookSetup != null)
            {
                // Handlers are removed from the old setup before the new one is taken, so later
                // changes on the old setup no longer raise this object's events.
                _cookSetup.SettingChanged -= HandleSettingChanged;
                _cookSetup.VariantChanged -= HandleVariantChanged;
                // A setup that has been used to cook is only unsubscribed and left undisposed; a
                // setup that was never used to cook is disposed here.
                if (!_cookSetup.UsedToCook)
                {
                    _cookSetup.Dispose();
                }
            }

            // setup new
            _cookSetup = setup;
            // These subscriptions keep the singleton's handlers on the new setup until the next
            // SetupFragments call removes them.
            _cookSetup.SettingChanged += HandleSettingChanged;
            _cookSetup.VariantChanged += HandleVariantChanged;
            // Pages and titles are added in step, so each index in frags matches the tab title at
            // the same index in tabTitles.
            var frags = new List<Android.Support.V4.App.Fragment>();
            var tabTitles = new List<string>();
            if (_cookSetup.Kind == CookKind.RECIPE)
            {
                // The chosen variant comes back first, as the persons are looked up in its recipe.
                if (preselectVariant >= 0 && preselectVariant < _cookSetup.CookItem.Variants.Count)
                    _cookSetup.Variant = _cookSetup.CookItem.Variants[preselectVariant];
                // Zero or a negative count, such as the default -1, leaves the setup's own persons
                // value unchanged.
                if (preselectPersons > 0)
                {
                    _cookSetup.Persons = preselectPersons;
                }
                // ingrs
                tabTitles.Add((string)new I18nString(Texts.General.CookNav.Ingredients, "Zutaten", new object[0]));
                // A null reference or a collected target both lead to a new fragment and a fresh
                // weak reference; otherwise the out variable holds the live fragment.
                if (_recipeIngrFrag == null || !_recipeIngrFrag.TryGetTarget(out var ingrFrag))
                {
                    ingrFrag = new CookRecipeIngrListFragment();
                    _recipeIngrFrag = new WeakReference<CookRecipeIngrListFragment>(ingrFrag);
                }
                frags.Add(ingrFrag);

                // prepare
                tabTitles.Add((string)new I18nString(Texts.General.CookNav.Prepare, "Vorbereiten", new object[0]));
                if (_recipePrepFrag == null || !_recipePrepFrag.TryGetTarget(out var prepFrag))
                {
                    prepFrag = new CookRecipePrepListFragment();
                    _recipePrepFrag = new WeakReference<CookRecipePrepListFragment>(prepFrag);
                }
                frags.Add(prepFrag);

                // cook
                tabTitles.Add((string)new I18nString(Texts.General.CookNav.Cook1Prepare, "Zubereiten", new object[0]));
                if (_recipeCook1Frag == null || !_recipeCook1Frag.TryGetTarget(out var cook1Frag))
                {
                    cook1Frag = new CookRecipeCook1ListFragment();
                    _recipeCook1Frag = new WeakReference<CookRecipeCook1ListFragment>(cook1Frag);
                }
                frags.Add(cook1Frag);

                // progress process - every cook needs a process page
                tabTitles.Add((string)new I18nString(Texts.General.CookNav.Cook2Cook, "Garen", new object[0]));
                if (_processFrag == null || !_processFrag.TryGetTarget(out var procFrag))
                {
                    procFrag = new CookProcessFragment();
                    _processFrag = new WeakReference<CookProcessFragment>(procFrag);
                }
                frags.Add(procFrag);
                // Taken right after the process page is added, so it is its index; recipes always
                // have three pages before it, giving 3.
                cookProcessPageID = frags.Count - 1;

                // serve
                tabTitles.Add((string)new I18nString(Texts.General.CookNav.Cook3Serve, "Anrichten", new object[0]));
                if (_recipeCook3Frag == null || !_recipeCook3Frag.TryGetTarget(out var cook3Frag))
                {
                    cook3Frag = new CookRecipeCook3ListFragment();
                    _recipeCook3Frag = new WeakReference<CookRecipeCook3ListFragment>(cook3Frag);
                }
                // A recipe setup always ends with five tabs: ingredients, prepare, cook, process
                // and serve.
                frags.Add(cook3Frag);

            }
            else if (_cookSetup.Kind == CookKind.SINGLE)
            {
                // The amount is narrowed to short and applied only if it names a defined
                // PotFilling value; the default -1 fails the first check and skips it.
                if (preselectAmount >= 0 && Enum.IsDefined(typeof(DM_Control.PotFilling), (DM_Control.PotFilling)(short)preselectAmount))
                {
                    _cookSetup.Filling = (DM_Control.PotFilling)(short)preselectAmount;
                }
                // The cutting-style tab appears only when the item has more than one variant, and
                // a preselected variant is applied only in that case.
                if (_cookSetup.CookItem.Variants.Count > 1)
                {
                    if (preselectVariant >= 0 && preselectVariant < _cookSetup.CookItem.Variants.Count)
                    {
                        _cookSetup.Variant = _cookSetup.CookItem.Variants[preselectVariant];
                    }
                    // art
                    tabTitles.Add((string)new I18nString(Texts.General.CookNav.CuttingStyle, "Art", new object[0]));
                    if (_singleIngrFrag == null || !_singleIngrFrag.TryGetTarget(out var ingrFrag))
                    {
                        ingrFrag = new CookSingleIngrListFragment();
                        _singleIngrFrag = new WeakReference<CookSingleIngrListFragment>(ingrFrag);
                    }
                    frags.Add(ingrFrag);
                }
                // prep
                tabTitles.Add((string)new I18nString(Texts.General.CookNav.Prepare, "Vorbereiten", new object[0]));
                if (_singlePrepFrag == null || !_singlePrepFrag.TryGetTarget(out var prepFrag))
                {
                    prepFrag = new CookSinglePrepListFragment();
                    _singlePrepFrag = new WeakReference<CookSinglePrepListFragment>(prepFrag);
                }
                frags.Add(prepFrag);

                // Process
                tabTitles.Add((string)new I18nString(Texts.General.CookNav.Cook, "Kochen", new object[0]));
                if (_processFrag == null || !_processFrag.TryGetTarget(out var procFrag))
                {
                    procFrag = new CookProcessFragment();
                    _processFrag = new WeakReference<CookProcessFragment>(procFrag);
                }
                frags.Add(procFrag);
                // With one variant there is no style tab and process sits at index 1; with several
                // variants the style tab comes first and process is at index 2.
                cookProcessPageID = frags.Count - 1;
            }
            else
            {
                tabTitles.Add((string)new I18nString(Texts.General.CookNav.ManualSetup, "Einstellen", new object[0]));
                if (_manualFrag == null || !_manualFrag.TryGetTarget(out var manualFrag))
                {
                    manualFrag = new CookManualListFragment();
                    _manualFrag = new WeakReference<CookManualListFragment>(manualFrag);
                }
                frags.Add(manualFrag);
                // process
                tabTitles.Add((string)new I18nString(Texts.General.CookNav.Cook, "Kochen", new object[0]));
                if (_processFrag == null || !_processFrag.TryGetTarget(out var procFrag))
                {
                    procFrag = new CookProcessFragment();
                    _processFrag = new WeakReference<CookProcessFragment>(procFrag);
                }
                // Fixed at 1 because the manual page is always added first at index 0 and the
                // process page follows.
                cookProcessPageID = 1; // manuell: welche zutaten, dann prozess
                frags.Add(procFrag);
            }
            // The adapter gets pages and titles in the order they were built, so tab positions
            // match the indices above.
            cpa = new CookPageAdapter(fm, a, frags, tabTitles);

            // Raised once at the end, after all preselections, so receivers see the final variant,
            // persons and filling.
            PresentedCookItemChanged(this, _cookSetup);
        }


        /// <summary>
        /// Sets the meal size and raises PresentedCookItemPersonsChanged,
        /// so that receivers of the event can update their content.
        /// </summary>
        /// <param name="persons">Amount of persons.</param>
        public void PersonChange(int persons)
        {
            // Needs a setup from SetupFragments; the new count is written to the setup before
            // receivers are told.
            _cookSetup.Persons = persons;
            PresentedCookItemPersonsChanged(this, _cookSetup);
        }


        /// <summary>
        /// Variant changes are reported through the general changed event, the same one
        /// SetupFragments raises, so receivers treat them like a new item.
        /// </summary>
        private void HandleVariantChanged(object sender, DuroLibVariantItem e)
        {
            PresentedCookItemChanged(this, _cookSetup);
        }

        /// <summary>
        /// The sender and argument from the setup are dropped; receivers always get the stored
        /// current setup.
        /// </summary>
        private void HandleSettingChanged(object sender, object e)
        {
            PresentedCookItemSettingsChanged(this, _cookSetup);
        }

        /// <summary>
        /// Title and background come from the setup passed in, not from the one stored by
        /// SetupFragments.
        /// </summary>
        public void SetupActivity(BaseDetailActivity a, ImageView imgView, CookSetup setup)
        {
            // Setup activity and background image
            switch (setup.Kind)
            {
                case CookKind.SINGLE:
                    a.SetTitleText(setup.CookItem.Caption);
                    // The item's icon is used as background when the image is available; otherwise
                    // the manual cooking background image is loaded.
                    if (Utils.DuroLibImageAvailable(setup.CookItem.IconFullPath))
                    {
                        Utils.LoadDuroLibImg(setup.CookItem.IconFullPath, a, imgView, Utils.VisibleFrame(a), false, true, true);
                    }
                    else
                    {
                        Utils.LoadDuroLibImg(DuroLib.Instance.BackgroundImageManualCooking, a, imgView, Utils.VisibleFrame(a), false, true, true);
                    }
                    break;
                case CookKind.RECIPE:
                    // The recipe title falls back to the item caption when the recipe's verbose
                    // name is null, empty or whitespace.
                    if (string.IsNullOrWhiteSpace(setup.Variant.Recipe.VerboseName))
                    {
                        a.SetTitleText(setup.CookItem.Caption);
                    }
                    else
                    {
                        a.SetTitleText(setup.Variant.Recipe.VerboseName);
                    }
                    if (Utils.DuroLibImageAvailable(setup.CookItem.IconFullPath))
                    {
                        Utils.LoadDuroLibImg(setup.CookItem.IconFullPath, a, imgView, Utils.VisibleFrame(a), false, true, true);
                    }
                    else
                    {
                        Utils.LoadDuroLibImg(DuroLib.Instance.BackgroundImageManualCooking, a, imgView, Utils.VisibleFrame(a), false, true, true);
                    }
                    break;
                // Any other kind is shown as manual cooking, with a fixed translated title and the
                // manual cooking background.
                default:
                    a.SetTitleText(new I18nString(Texts.General.CookManualVerbose, "Manuelles Kochen", new object[0]));
                    Utils.LoadDuroLibImg(DuroLib.Instance.BackgroundImageManualCooking, a, imgView, Utils.VisibleFrame(a), false, true, true);
                    break;
            }
        }
    }
}
