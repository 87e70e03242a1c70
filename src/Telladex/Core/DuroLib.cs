/*
 * Acts as the single shared holder of the cooking library: it reads the library's JSON for one
 * language and builds two in-memory trees from its categories, one for cook times and one for
 * recipes, each with a favorites node. A JSONLoader reads files from the base path last stored in
 * the repository, and a JSONDownload checks for and fetches newer copies. After a download,
 * DoUpdate switches the base path, stores it, reloads the language and rebuilds both trees.
 * LoadLanguage drops the cached trees before reloading, and the head methods rebuild them only
 * when missing or forced.
 */
using System;
using Telladex.Models;
using Telladex.DataAccess;
using Telladex.Communication;
using System.Threading.Tasks;
using Telladex.Helpers;
using System.IO;
using System.Collections.Generic;
using Telladex.Models.JSON;
using Telladex.Core.I18n;
using SolbeNor;
using System.Net.Http;

namespace Telladex.Core
{
  /// <summary>
  /// Created once by the static field initializer, so every caller of Instance shares the same
  /// loader, downloader, trees and flags.
  /// </summary>
  public sealed class DuroLib
  {
    #region EVENTS

    /// <summary>
    /// Re-raised from the downloader's progress event by HandleDownloadProgressEvent.
    /// </summary>
    public event JSONDownload.DownloadProgressUpdate DownloadProgress;

    public event JSONDownload.DownloadDone DownloadedNewDuroLib;

    /// <summary>
    /// Raised only with true, and only when IsUpdateAvailable finds an update.
    /// </summary>
    public event EventHandler<bool> DuroLibUpdateAvailable;

    #endregion

    #region FIELDS

    private static DuroLib _instance = new DuroLib();

    private JSONDownload _downloader;

    private bool _updateAvailable = false;
    private bool _downloadActive = false;

    /// <summary>
    /// Null until LoadLanguage runs; the language whose trees are cached, compared on each
    /// LoadLanguage call to decide whether to reload.
    /// </summary>
    private string _currentLangCode = null; //Buildoption
    private string _currentImagePathPrefix = null;
    private string _currentBasePath;
    private JSONLanguage _currentLanguage = null;

    private JSONLoader _loader;

    /// <summary>
    /// Shared across the recursive GetLibItems calls so entries are numbered in one running
    /// sequence per tree; each head method resets it to 0.
    /// </summary>
    private int _orderNumberCounter = 0;

    private TreeNode<DuroLibItem> _headCookTimes = null;
    private TreeNode<DuroLibItem> _favoriteCookTimes = null;

    private TreeNode<DuroLibItem> _headRecipes = null;
    private TreeNode<DuroLibItem> _favoriteRecipes = null;

    private string _backgroundImage;
    private string _backgroundImageManualCooking;

    #endregion

    #region PRIVATE CTORS

    private DuroLib()
    {
      this._loader = new JSONLoader(CommonConsts.JSON.LOCAL_LIB_DOWNLOADED, CommonConsts.JSON.LOCAL_LIB_INITIAL);

      // The base path is read from stored settings, so a library downloaded in an earlier run is
      // used again after a restart.
      _currentBasePath = TelladexRepository.Instance.LastDuroLibPath.Value;

      DebugPrinter.WriteLine("current duropath:" + _currentBasePath);

      _downloader = new JSONDownload(CommonConsts.JSON.LOCAL_LIB_DOWNLOADED,
                                      CommonConsts.JSON.LOCAL_LIB_DOWNLOADED_TEMP,
                                      CommonConsts.JSON.LOCAL_LIB_INITIAL,
                                      CommonConsts.JSON.REMOTE_URL,
                                      CommonConsts.JSON.ROOT_FILENAME,
                                      CommonConsts.JSON.REMOTE_LANG_SUBFOLDER);
      _downloader.DownloadProgressEvent += HandleDownloadProgressEvent;

      TelladexRepository.Instance.AppUpdated += HandleAppUpdated;
    }

    public static DuroLib Instance
    {
      get
      {
        return _instance;
      }
    }

    private void HandleAppUpdated(object sender, string e)
    {
      // int.Parse throws if the stored value is not a number.
      if (int.Parse(TelladexRepository.Instance.LastExpansionZipVersion.Value) < 33)
      {
        bool storageAccessible;
        //Version 32 had defaults settings with a static duro lib inside the obb package. This version handles that other way.
        //Therefor we need to search for missing duro lib stuff.
        SolbeNor.Utils.CheckStorageLocation(out storageAccessible, true);
      }
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Has no body; calling it through Instance only runs the static initializer and constructor if
    /// they have not run yet.
    /// </summary>
    public void Instantiate()
    {
    }

    private void HandleDownloadProgressEvent(object sender, int percentage)
    {
      if (DownloadProgress != null)
      {
        DownloadProgress(sender, percentage);
      }
    }

    /// <summary>
    /// Checks if update is available
    /// </summary>
    public async Task<bool> IsUpdateAvailable(string langcode, TimeSpan offset)
    {
      // The stored flag follows each result, true or false, but the event below fires only for
      // true.
      bool result = await _downloader.IsUpdateAvailable(langcode, this._currentBasePath, offset);
      if (result)
      {
        this._updateAvailable = true;

        if (this.DuroLibUpdateAvailable != null)
        {
          this.DuroLibUpdateAvailable(this, true);
        }
      }
      else
      {
        this._updateAvailable = false;
      }

      return result;
    }

    public void AbortDownload(bool connectionLost = false)
    {
      _downloader.AbortDownload(connectionLost);
    }

    public async Task DoUpdate(JSONDownload.DownloadMethod method)
    {
      // _downloadActive is cleared on success and on failure; on failure the exception is rethrown
      // and _updateAvailable keeps its value.
      try
      {
        _downloadActive = true;

        await _downloader.DoUpdate(method, this._currentBasePath);

        // The base path must switch before the language is reloaded, because LoadLanguage and the
        // head methods build file and image paths from it.
        this._currentBasePath = this._loader.InitialOrDownloadedPath;
        // The downloaded copy has its root now, so the files are read from local storage.
        SolbeNor.Utils.CheckStorageLocation(out bool zipExtracted);

        TelladexRepository.Instance.LastDuroLibPath.Value = this._currentBasePath;

        I18nString langForApp;
        // force is passed because the language code has not changed, only the files behind it;
        // without it the old language and trees would stay cached.
        JSONLanguage foundLanguage = LoadLanguage(this._currentLangCode, true);
        //Wenn zusätzliche Sprache im Assembly nachträglich geändert wurde: altes Setting rückgängig machen
        if (!TelladexRepository.Instance.Language.AvailableSettings.TryGetValue(this._currentLangCode, out langForApp))
        {
          this._currentLangCode = LangChoose.BestCaseLangCode;
          TelladexRepository.Instance.Language.Value = _currentLangCode;
          foundLanguage = LoadLanguage(_currentLangCode, true);
        }

        // Forced again so both trees are built from the new files before DownloadedNewDuroLib
        // tells listeners.
        CookTimesHead(true);
        RecipesHead(true);

        _downloadActive = false;
        _updateAvailable = false;

        if (DownloadedNewDuroLib != null)
          DownloadedNewDuroLib(this);
      }
      catch (Exception)
      {
        _downloadActive = false;
        throw;
      }
    }

    #endregion

    #region PUBLIC READ PROPERTIES

    /// <summary>
    /// Loads the language in the currently used DuroLib version and, if not loaded, the asked language
    /// </summary>
    public JSONLanguage CurrentLanguage
    {
      get
      {
        // Reloads only when the repository's language code differs from the cached one; otherwise
        // the cached language is returned.
        LoadLanguage(TelladexRepository.Langcode);

        return this._currentLanguage;
      }
    }

    public JSONRoot Root
    {
      get
      {
        // Not cached: each read asks the loader for the root from the current base path.
        return this._loader.LoadRoot(this._currentBasePath);
      }
    }

    #endregion Properties

    #region PUBLIC TREE PROPERTIES

    /// <summary>
    /// Initialized with an empty delegate so the head methods can raise it without a null check.
    /// </summary>
    public event EventHandler<string> DuroLibChanged = delegate { };

    public bool UpdateAvailable
    {
      get
      {
        return _updateAvailable;
      }
    }

    public bool DownloadActive
    {
      get
      {
        return _downloadActive;
      }
    }

    public string CurrentImagePathPrefix
    {
      get
      {
        return this._currentImagePathPrefix;
      }
    }

    public TreeNode<DuroLibItem> FavoriteCategoryCookTimes
    {
      get
      {
        return _favoriteCookTimes;
      }
    }

    public TreeNode<DuroLibItem> FavoriteCategoryRecipes
    {
      get
      {
        return _favoriteRecipes;
      }
    }

    public string BackgroundImage
    {
      get
      {
        return _backgroundImage;
      }
    }

    public string BackgroundImageManualCooking
    {
      get
      {
        return _backgroundImageManualCooking;
      }
    }

    #endregion


    #region PUBLIC LIB_HEADS

    public JSONLanguage LoadLanguage(string langcode, bool force = false)
    {
      // A new code or force clears both trees; they are rebuilt at the end of this block from the
      // newly loaded language.
      if (force || _currentLangCode != langcode)
      {
        _currentLangCode = langcode;
        if (_headCookTimes != null)
        {
          _headCookTimes.Dispose();
          _headCookTimes = null;
        }
        if (_headRecipes != null)
        {
          _headRecipes.Dispose();
          _headRecipes = null;
        }
        DateTime start = DateTime.Now;
        try
        {
          _currentLanguage = _loader.LoadLanguage(langcode, _currentBasePath);
        }
        catch (Exception)
        {
          // If loading fails, the best-case code is loaded instead and written back to the
          // repository; a failure there propagates to the caller.
          string fallbackLangcode = LangChoose.BestCaseLangCode;
          _currentLanguage = _loader.LoadLanguage(fallbackLangcode, _currentBasePath);
          TelladexRepository.Langcode = fallbackLangcode;
        }

        // A blank picture name selects the built-in default; otherwise the path is base path +
        // images subpath + separator + name, e.g. a Pic of "bg.png" ends in the separator followed
        // by "bg.png".
        string backgroundImage = I18n.Texts.SettingGeneric("bg").Pic;
        if (String.IsNullOrWhiteSpace(backgroundImage))
        {
          _backgroundImage = CommonConsts.Images.BACKGROUND;
        }
        else
        {
          _backgroundImage = this._currentBasePath + CommonConsts.JSON.LOCAL_IMAGES_SUBPATH + Path.DirectorySeparatorChar + backgroundImage;
        }

        string backgroundImageManualCooking = I18n.Texts.SettingGeneric("MA").Pic;
        if (String.IsNullOrWhiteSpace(backgroundImageManualCooking))
        {
          _backgroundImageManualCooking = CommonConsts.Images.TELLADEX;
        }
        else
        {
          _backgroundImageManualCooking = this._currentBasePath + CommonConsts.JSON.LOCAL_IMAGES_SUBPATH + Path.DirectorySeparatorChar + backgroundImageManualCooking;
        }

        CookTimesHead();
        RecipesHead();

        DebugPrinter.WriteLine("time to deserialize lang: " + (DateTime.Now - start).TotalMilliseconds);
      }

      return this._currentLanguage;
    }

    public TreeNode<DuroLibItem> CookTimesHead()
    {
      return CookTimesHead(false);
    }

    /// <summary>
    /// Builds the cook-time tree: a root category, a favorites node as its first child, then the
    /// categories without the recipe prefix. The result is cached until forced or cleared by
    /// LoadLanguage, and DuroLibChanged is raised after each build.
    /// </summary>
    public TreeNode<DuroLibItem> CookTimesHead(bool force = false)
    {
      if (_headCookTimes == null || force)
      {
        // Set here as well as in RecipesHead because GetLibItems prefixes every icon path with it.
        this._currentImagePathPrefix = this._currentBasePath + CommonConsts.JSON.LOCAL_IMAGES_SUBPATH + Path.DirectorySeparatorChar;

        // Requires _currentLanguage to be loaded; calling this before any LoadLanguage
        // dereferences null.
        _headCookTimes = new TreeNode<DuroLibItem>(new DuroLibCategoryItem(_currentLanguage.Globals.CategoriesButton, _currentImagePathPrefix + _currentLanguage.Globals.CookTimes_icon), null);

        // The favorites node is attached to the root before the categories, so it comes ahead of
        // them among the root's children.
        _favoriteCookTimes = new TreeNode<DuroLibItem>(new DuroLibCategoryItem((string)new I18nString(I18n.Texts.General.Favorites, "FAVORITEN"), CommonConsts.Images.Settings.FAVORITE_CATEGORY), _headCookTimes);
        _favoriteCookTimes.IsFavoriteHead = true;

        this._orderNumberCounter = 0;

        if (_currentLanguage.CategoryEntries != null)
          GetLibItems(_currentLanguage.CategoryEntries, _headCookTimes, 0, CookKind.SINGLE);

        DuroLibChanged(this, TelladexRepository.Langcode);
      }

      return _headCookTimes;
    }

    public TreeNode<DuroLibItem> RecipesHead()
    {
      return RecipesHead(false);
    }

    /// <summary>
    /// Same steps as CookTimesHead, but GetLibItems in RECIPE mode keeps only categories whose
    /// title starts with the recipe prefix.
    /// </summary>
    public TreeNode<DuroLibItem> RecipesHead(bool force = false)
    {
      if (_headRecipes == null || force)
      {
        this._currentImagePathPrefix = this._currentBasePath + CommonConsts.JSON.LOCAL_IMAGES_SUBPATH + Path.DirectorySeparatorChar;

        _headRecipes = new TreeNode<DuroLibItem>(new DuroLibCategoryItem(_currentLanguage.Globals.CategoriesButton, _currentImagePathPrefix + _currentLanguage.Globals.CookTimes_icon), null);

        _favoriteRecipes = new TreeNode<DuroLibItem>(new DuroLibCategoryItem((string)new I18nString(I18n.Texts.General.Favorites, "FAVORITEN"), CommonConsts.Images.Settings.FAVORITE_CATEGORY), _headRecipes);
        _favoriteRecipes.IsFavoriteHead = true;

        this._orderNumberCounter = 0;

        if (_currentLanguage.CategoryEntries != null)
          GetLibItems(_currentLanguage.CategoryEntries, _headRecipes, 0, CookKind.RECIPE);

        DuroLibChanged(this, TelladexRepository.Langcode);
      }

      return _headRecipes;
    }

    #endregion

    /// <summary>
    /// Walks the categories depth first, adding each kept category as a child of parent, recursing
    /// into its subcategories before adding its own entries. In RECIPE mode only titles starting
    /// with the recipe prefix are kept, with the prefix removed; in any other mode those titles are
    /// skipped. The filter applies again at every nesting level.
    /// </summary>
    private void GetLibItems(List<Category> category, TreeNode<DuroLibItem> parent, int depth, CookKind kind)
    {
      foreach (Category item in category)
      {
        DuroLibCategoryItem categoryItem;

        if (item.Title.StartsWith(CommonConsts.JSON.RECIPE_PREFIX)
          && kind == CookKind.RECIPE)
        {
          categoryItem = new DuroLibCategoryItem(item.Title.Replace(CommonConsts.JSON.RECIPE_PREFIX, ""), _currentImagePathPrefix + item.Icon);
        }
        else
        {
          if (kind == CookKind.RECIPE)
            continue;
          else if (!item.Title.StartsWith(CommonConsts.JSON.RECIPE_PREFIX))
            categoryItem = new DuroLibCategoryItem(item.Title, _currentImagePathPrefix + item.Icon);
          else
            continue;
        }

        TreeNode<DuroLibItem> newNode = new TreeNode<DuroLibItem>(categoryItem, parent);

        // Subcategories are numbered first: for a category with a subcategory of two entries and
        // one entry of its own, the subcategory's entries get 0 and 1 and its own entry gets 2.
        if (item.Subcategory != null)
          GetLibItems(item.Subcategory, newNode, depth + 1, kind);

        if (item.Entries != null)
        {
          foreach (CategoryEntry entry in item.Entries)
          {
            DuroLibCookItem newEntry = new DuroLibCookItem(entry.ID, entry.Title, _currentImagePathPrefix + entry.Icon, _currentImagePathPrefix + entry.Icon_Full, entry.Variants);
            newEntry.Kind = kind;
            newEntry.OrderingNumber = _orderNumberCounter;

            // Below the top level the caption names the category too, e.g. category "Soups" and
            // entry "Carrot" give "Soups, Carrot"; at depth 0 only the entry title is used.
            if (depth > 0)
              newEntry.VerboseCaption = new System.Text.StringBuilder().Append(item.Title).Append(", ").Append(entry.Title).ToString();
            else
              newEntry.VerboseCaption = entry.Title;

            new TreeNode<DuroLibItem>(newEntry, newNode);

            // Add child favorites
            if (Helpers.Favorite.Is(newEntry))
            {
              if (kind == CookKind.SINGLE)
              {
                new TreeNode<DuroLibItem>(newEntry, _favoriteCookTimes);
              }
              else if (kind == CookKind.RECIPE)
              {
                new TreeNode<DuroLibItem>(newEntry, _favoriteRecipes);
              }
            }

            _orderNumberCounter++;
          }
        }
      }
    }
  }
}
