/*
 * Entry point for the mod under BepInEx, limited to the Valheim.exe process. Awake binds every
 * tree's drop range from the config file into the static Settings fields and then applies the
 * patches in this assembly, and OnDisable removes those patches again. Binding comes first so the
 * Settings fields are already set before the patched damage handler can read them.
 */
using BepInEx;
using HarmonyLib;
using TreeDrops.Patches;

namespace TreeDrops
{
    /// <summary>
    /// This is the main entry point for the mod
    /// </summary>
    [BepInPlugin(PluginInfo.GUID, PluginInfo.NAME, PluginInfo.VERSION)]
    [BepInProcess("Valheim.exe")]
    public class Plugin : BaseUnityPlugin
    {
        // A modifiable game harmony instance
        private readonly Harmony _harmony = new Harmony(PluginInfo.GUID);

        /// <summary>
        /// This is called when the Plugin is initially created:
        /// Loads the settings and registers all patches
        /// </summary>
        private void Awake()
        {
            #region Beech

            // Each Config.Bind creates or reads a key in the named section, using the given
            // default when the key is new. The entry itself is stored, and its Value is read again
            // on every drop, so edited values apply from the next drop.
            Settings.BeechResinMin = Config.Bind("Beech", "ResinMin", 0, "The minimum amount of resin that should drop from a tree.");

            Settings.BeechResinMax = Config.Bind("Beech", "ResinMax", 2, "The maximum amount of resin that should drop from a tree.");


            Settings.BeechFeathersMin = Config.Bind("Beech", "FeathersMin", 0, "The minimum amount of feathers that should drop from a tree.");

            Settings.BeechFeathersMax = Config.Bind("Beech", "FeathersMax", 2, "The maximum amount of feathers that should drop from a tree.");


            // Seeds are the only range with a nonzero default minimum. With 1 to 2, the float roll
            // gives exactly one seed only on a roll of exactly 1, and two for any roll above 1.
            Settings.BeechSeedsMin = Config.Bind("Beech", "SeedsMin", 1, "The minimum amount of seeds that should drop from a tree.");

            Settings.BeechSeedsMax = Config.Bind("Beech", "SeedsMax", 2, "The maximum amount of seeds that should drop from a tree.");

            #endregion

            #region Birch

            // Birch has only a resin range, and the patch uses this pair for both birch tree
            // names.
            Settings.BirchResinMin = Config.Bind("Birch", "ResinMin", 0, "The minimum amount of resin that should drop from a tree.");

            Settings.BirchResinMax = Config.Bind("Birch", "ResinMax", 2, "The maximum amount of resin that should drop from a tree.");

            #endregion

            #region PineTree

            // The config sections are named Pine and Fir, while the matching Settings fields use
            // the PineTree and FirTree prefixes.
            Settings.PineTreeResinMin = Config.Bind("Pine", "ResinMin", 0, "The minimum amount of resin that should drop from a tree.");

            Settings.PineTreeResinMax = Config.Bind("Pine", "ResinMax", 2, "The maximum amount of resin that should drop from a tree.");


            Settings.PineTreeFeathersMin = Config.Bind("Pine", "FeathersMin", 0, "The minimum amount of feathers that should drop from a tree.");

            Settings.PineTreeFeathersMax = Config.Bind("Pine", "FeathersMax", 2, "The maximum amount of feathers that should drop from a tree.");


            Settings.PineTreeConesMin = Config.Bind("Pine", "ConesMin", 0, "The minimum amount of cones that should drop from a tree.");

            Settings.PineTreeConesMax = Config.Bind("Pine", "ConesMax", 2, "The maximum amount of cones that should drop from a tree.");

            #endregion

            #region FirTree

            Settings.FirTreeResinMin = Config.Bind("Fir", "ResinMin", 0, "The minimum amount of resin that should drop from a tree.");

            Settings.FirTreeResinMax = Config.Bind("Fir", "ResinMax", 2, "The maximum amount of resin that should drop from a tree.");


            Settings.FirTreeFeathersMin = Config.Bind("Fir", "FeathersMin", 0, "The minimum amount of feathers that should drop from a tree.");

            Settings.FirTreeFeathersMax = Config.Bind("Fir", "FeathersMax", 2, "The maximum amount of feathers that should drop from a tree.");


            Settings.FirTreeConesMin = Config.Bind("Fir", "ConesMin", 0, "The minimum amount of cones that should drop from a tree.");

            Settings.FirTreeConesMax = Config.Bind("Fir", "ConesMax", 2, "The maximum amount of cones that should drop from a tree.");

            #endregion


            // PatchAll with no argument scans this assembly for HarmonyPatch classes, which
            // applies TreeBase_RPC_Damage and its transpiler.
            _harmony.PatchAll();
        }

        /// <summary>
        /// This is called whenever the plugin is disabled:
        /// Unpatches all the hooks/detours/patches
        /// </summary>
        private void OnDisable()
        {
            // Removes only the patches registered under this mod's GUID, the same id the Harmony
            // instance was created with, so other mods' patches stay in place.
            _harmony.UnpatchAll(PluginInfo.GUID);
        }
    }
}
