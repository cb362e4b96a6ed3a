/*
 * Holds the configured minimum and maximum drop counts for each tree type as BepInEx config
 * entries.
 */
using BepInEx.Configuration;

namespace TreeDrops
{
    /// <summary>
    /// Static holder for the configured drop amounts of each tree
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// These fields stay null until Plugin.Awake binds them. Each Min/Max pair becomes the x
        /// and y of one Vector2 range in OnBeforeDrop.
        /// </summary>
        public static ConfigEntry<int> BeechResinMin;

        public static ConfigEntry<int> BeechResinMax;

        public static ConfigEntry<int> BeechFeathersMin;

        public static ConfigEntry<int> BeechFeathersMax;

        public static ConfigEntry<int> BeechSeedsMin;

        public static ConfigEntry<int> BeechSeedsMax;

        /// <summary>
        /// Both birch tree variants use this pair.
        /// </summary>
        public static ConfigEntry<int> BirchResinMin;

        public static ConfigEntry<int> BirchResinMax;

        public static ConfigEntry<int> PineTreeResinMin;

        public static ConfigEntry<int> PineTreeResinMax;

        public static ConfigEntry<int> PineTreeFeathersMin;

        public static ConfigEntry<int> PineTreeFeathersMax;

        public static ConfigEntry<int> PineTreeConesMin;

        public static ConfigEntry<int> PineTreeConesMax;

        public static ConfigEntry<int> FirTreeResinMin;

        public static ConfigEntry<int> FirTreeResinMax;

        public static ConfigEntry<int> FirTreeFeathersMin;

        public static ConfigEntry<int> FirTreeFeathersMax;

        /// <summary>
        /// A Max of 0 or below removes that item from the drop list entirely, whatever the Min is.
        /// </summary>
        public static ConfigEntry<int> FirTreeConesMin;

        public static ConfigEntry<int> FirTreeConesMax;
    }
}
