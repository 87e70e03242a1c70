/*
 * Static write helpers that take a format string and variadic arguments, so callers need no
 * instance.
 */
namespace Telladex.Core
{
    public static class DebugPrinter
    {
        public static void WriteLine(string s, params object[] args)
        {
        }

        public static void Write(string s, params object[] args)
        {
        }
    }
}
