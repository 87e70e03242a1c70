using System.IO;
using Android.Content;
using Telladex.Core;
using Telladex.Models.SQLiteTables;
using Telladex.Models.JSON;

using SQLite;

namespace Telladex.DataAccess
{
  /// <summary>
  /// Handles interaction with the local SQLite database.
  /// </summary>
  public sealed class DataCenter
  {
    private SQLiteConnection _db;

    private DataCenter()
    {
      string dbPath = Path.Combine(CommonConsts.Misc.PATH_PERSONAL, CommonConsts.Misc.FILENAME_DATABASE);

      // DateTime columns are stored as ticks. Changing this setting would misread existing rows.
      _db = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true);
      // need to create tables here that are not used with own nuggets
      CreateTables();
    }

    /// <summary>
    /// The database is opened and its tables are created on first access to Instance.
    /// </summary>
    private static readonly DataCenter _instance = new DataCenter();

    public static DataCenter Instance
    {
      get
      {
        return DataCenter._instance;
      }
    }

    public SQLiteConnection DB
    {
      get
      {
        return _db;
      }
    }

    /// <summary>
    /// Runs on every start. Existing tables are kept and missing columns are added.
    /// </summary>
    private void CreateTables()
    {
      DB.CreateTable<KeyValue>();
      DB.CreateTable<BLEDevice>();
      DB.CreateTable<VariantExtraData>();
      DB.CreateTable<CookItemExtraData>();
    }
  }
}
