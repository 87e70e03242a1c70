/*
 * Identifiers for cook-view animations. With no explicit values, LIDOPEN is 0 and each following
 * member is one higher.
 */
namespace Telladex.Core
{
    public enum AnimationID
    {
        LIDOPEN,
        HEATUP,
        COOK,
        COOLDOWNOVERTEMP,
        STEAMSLOW,
        COOLPASSIVE,
        VALVEEARLY,
        TURNOFF,
        BACKONSTOVE,
        DISHING,
        LIDCLOSE,
        OFFLINEBACK,
        OFFLINEBUTTON,
        STEAMFAST,
        COOKSTART
    }
}
