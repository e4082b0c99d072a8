/*
 * Init must run before Error, since Error calls LogError on logSource, which stays null until Init
 * stores a source.
 */
using BepInEx.Logging;

namespace VoidFieldsNullFix
{
    internal static class Log
    {
        private static ManualLogSource logSource;

        internal static void Init(ManualLogSource source) => logSource = source;

        internal static void Error(object data) => logSource.LogError(data);
    }
}
