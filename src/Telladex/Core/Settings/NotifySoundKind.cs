/*
 * Notification sound choice; NO_SOUND is 0 and so the default.
 */
using Telladex.Core.I18n;
using static Telladex.Core.I18n.Texts;

namespace Telladex.Core.Settings
{
    public enum NotifySoundKind
    {
        NO_SOUND,
        SOUND
    }



    
}
