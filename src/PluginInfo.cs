namespace TreeDrops
{
    /// <summary>
    /// This static class is used as a constant lookup table for the plugin's metadata
    /// </summary>
    public static class PluginInfo
    {
        public const string NAME = "Tree Drops";

        public const string VERSION = "1.0.0";

        /// <summary>
        /// The GUID doubles as the Harmony ID used both to patch and to unpatch.
        /// </summary>
        public const string GUID = "org.bepinex.treedrops";
    }
}
