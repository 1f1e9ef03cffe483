namespace BepInExPlugin
{
    /// <summary>
    /// This class holds constant fields that are used to identify the plugin.
    /// </summary>
    internal static class PluginInfo
    {
        public const string PLUGIN_NAME = "Infinite Range Grapple Gun";
        /// <summary>
        /// BepInEx names the config file after this ID, so changing it resets settings.
        /// </summary>
        public const string PLUGIN_ID = "h3vr.examplemodder.code.grappleguninfiniterange";
        public const string PLUGIN_VERSION = "1.0.0.0";
    }
}
