/*
 * Holds one shared instance with two constants, an expansion version and the default audio stream
 * for notifications, and two mutable fields for the activity stack count and storage location.
 */
using Android.Media;
using Telladex.Core.Utils;

namespace SolbeNor
{
    /// <summary>
    /// Android constants singleton.
    /// </summary>
    public class AndroidConsts
    {
        public const int ExpansionVersion = 33;

        public const Stream DefaultStream = Stream.Notification;

        static AndroidConsts _instance = new AndroidConsts();

        public static AndroidConsts Instance { get { return _instance; } }

        private AndroidConsts()
        {

        }

        public int ActivityStackCount = 0;

        public DuroLibStorageLocation StorageLocation = DuroLibStorageLocation.UNKNOWN;
    }
}
