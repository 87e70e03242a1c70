/*
 * Lists storage locations; UNKNOWN is 0 and so the default.
 */
namespace SolbeNor
{
	public enum DuroLibStorageLocation
	{
		UNKNOWN,
		ASSET,
		EXPANSION_ZIP,
		LOCAL_STORAGE
	}
}
