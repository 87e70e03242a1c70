/*
 * Cooking modes, numbered 0 to 2 in declaration order.
 */
namespace Telladex.Core
{
    public enum CookKind
    {
        SINGLE,
        RECIPE,
        MANUAL
    }
}
