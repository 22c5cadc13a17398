/*
 * Holds constant GUID, name and version strings under the Bundle_Of_Totems namespace.
 */
namespace Bundle_Of_Totems
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "Bundle_Of_Totems";
        public const string PLUGIN_NAME = "Bundle_Of_Totems";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
