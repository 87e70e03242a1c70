/*
 * Exposes one static ILocalNotification, bound once to AndroidLocalNotification.Instance,
 * alongside a Key string and the NotificationType enum.
 */
using SolbeNor;

namespace Telladex.Core.Utils
{
	public sealed class LocalNotification
	{
        public static readonly string Key = "NotificationType";

        public static ILocalNotification Instance { 
            get{
                return _localNotification; 
            }
        }

        private LocalNotification() {}
        
        
        static ILocalNotification _localNotification = AndroidLocalNotification.Instance;

        /// <summary>
        /// Explicit values 0 to 4 fix each member's integer code, so reordering members leaves the
        /// codes unchanged.
        /// </summary>
        public enum NotificationType
        {
            NO_TYPE = 0,
            COOK_INSTRUCTION = 1,
            COOK_HINT = 2,
            START_LATER = 3,
            SYSTEM = 4
        }
    }
}
