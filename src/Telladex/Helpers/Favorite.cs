using Telladex.DataAccess;
using Telladex.Models;
using Telladex.Models.SQLiteTables;

namespace Telladex.Helpers
{
	/// <summary>
	/// This static class manages the extra data object related to favorite Cook Items.
	/// </summary>
	public static class Favorite
	{
		public static bool Is (DuroLibCookItem c)
		{
		    bool isFavorite;

		    // When the load returns false, the out value is ignored and the item counts as not a
		    // favorite.
		    if (TelladexRepository.Instance.LoadCookItemExtraData(c, out isFavorite))
		    {
		        return isFavorite;
		    }

		    return false;
		}
	}
}
