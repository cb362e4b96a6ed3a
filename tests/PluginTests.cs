using System;
using System.IO;
using System.Text.RegularExpressions;
using Example;
using HarmonyLib;
using TreeDrops;
using Xunit;
using Object = UnityEngine.Object;

namespace TreeDrops.Tests
{
    /// <summary>
    /// The plug-in's jobs, run as the example joins the plug-in to the game. Harmony's patches and
    /// Settings are static, so these tests share one class and run one at a time.
    /// </summary>
    public class PluginTests : IDisposable
    {
        private static readonly System.Reflection.MethodInfo RpcDamage = typeof(TreeBase).GetMethod("RPC_Damage");

        /// <summary>
        /// Null once the plug-in is destroyed, so Unload can be called midway through a test and
        /// again by Dispose without destroying the plug-in twice.
        /// </summary>
        private Plugin _plugin;

        public PluginTests()
        {
            // A new ObjectDB with all six items replaces ObjectDB.instance, so an item removed by
            // one test is back for the next.
            Program.StartGame();
        }

        public void Dispose()
        {
            Unload();
        }

        #region Jobs

        [Fact]
        public void Load_WritesDefaultsReadsEditedValuesAndPatches()
        {
            Load(null);

            var written = File.ReadAllText(Program.ConfigPath);
            // With no file, binding writes every setting with its default, giving twenty lines of
            // the form "Key = number".
            Assert.Equal(20, Regex.Matches(written, @"^\w+ = \d+", RegexOptions.Multiline).Count);
            Assert.Contains("; The maximum amount of cones that should drop from a tree." + Environment.NewLine + "ConesMax = 2", written);
            Assert.Equal(2, Settings.FirTreeConesMax.Value);
            Assert.Contains(PluginInfo.GUID, Harmony.GetPatchInfo(RpcDamage).Owners);

            Unload();
            // Only ConesMax is in the file, so it is read as 7, while the absent ConesMin is added
            // with its default, 0.
            Load("[Fir]\nConesMax = 7\n");

            Assert.Equal(7, Settings.FirTreeConesMax.Value);
            Assert.Equal(0, Settings.FirTreeConesMin.Value);
        }

        [Fact]
        public void TreeDrops_ReplaceConfiguredTreesDrops()
        {
            Load("[Beech]\nResinMin = 3\nResinMax = 3\nFeathersMin = 1\nFeathersMax = 1\nSeedsMin = 2\nSeedsMax = 2\n");

            // The tree's own drops are two Wood, so zero Wood shows that the configured list
            // replaced them.
            var log = Fell("Beech1");

            Assert.Equal(3, Count(log, "Resin"));
            Assert.Equal(1, Count(log, "Feathers"));
            Assert.Equal(2, Count(log, "BeechSeeds"));
            Assert.Equal(0, Count(log, "Wood"));
        }

        [Fact]
        public void Unload_RemovesOnlyThisPluginsPatches()
        {
            var other = new Harmony("other.mod");
            // A patch by another owner on the same method, which unloading this plug-in must leave
            // in place.
            other.Patch(RpcDamage, postfix: new HarmonyMethod(typeof(PluginTests), nameof(OtherPostfix)));
            Load("[Birch]\nResinMin = 1\nResinMax = 1\n");

            Unload();
            var log = Fell("Birch1");
            var owners = Harmony.GetPatchInfo(RpcDamage).Owners;
            // Owners are read first, then the other patch is removed so that later tests see only
            // this plug-in's patches.
            other.UnpatchAll("other.mod");

            Assert.Equal(2, Count(log, "Wood"));
            Assert.Equal(0, Count(log, "Resin"));
            Assert.Equal(new[] { "other.mod" }, owners);
        }

        #endregion

        #region Drop rules

        [Fact]
        public void TreeDrops_BirchVariantsShareSettings()
        {
            Load("[Birch]\nResinMin = 4\nResinMax = 4\n");

            Assert.Equal(4, Count(Fell("Birch1"), "Resin"));
            Assert.Equal(4, Count(Fell("Birch2"), "Resin"));
        }

        [Fact]
        public void TreeDrops_UnknownTreeKeepsDropsAndIsLogged()
        {
            Load(null);

            var log = Fell("Oak1");

            Assert.Contains("[TreeDrops] Unknown Tree: [Oak1], Items: Wood, Wood", log);
            Assert.Equal(2, Count(log, "Wood"));
        }

        [Fact]
        public void TreeDrops_SkipZeroMaxAndMissingItemsButAddTheOthers()
        {
            Load("[Pine]\nResinMin = 2\nResinMax = 2\nFeathersMin = 1\nFeathersMax = 0\nConesMin = 1\nConesMax = 1\n");
            // Removing PineCone from the database makes its lookup fail, while Resin is still
            // added.
            ObjectDB.instance.m_items.RemoveAll(x => x.name == "PineCone");

            var log = Fell("PineTree_01");

            Assert.Contains("[TreeDrops] Could not find ItemDrop: PineCone", log);
            Assert.Equal(2, Count(log, "Resin"));
            Assert.Equal(0, Count(log, "Feathers"));
            Assert.Equal(0, Count(log, "PineCone"));
        }

        #endregion

        private static void OtherPostfix()
        {
        }

        /// <summary>
        /// Writes the config file (or removes it, for null), then loads the plug-in
        /// </summary>
        private void Load(string config)
        {
            // File.Delete accepts a missing file but throws if the folder is missing, so the
            // folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(Program.ConfigPath));
            File.Delete(Program.ConfigPath);

            if (config != null)
            {
                File.WriteAllText(Program.ConfigPath, config);
            }

            // The plug-in's ConfigFile is built as it loads, so the file must be in place before
            // this call.
            _plugin = Program.LoadPlugin();
        }

        private void Unload()
        {
            if (_plugin != null)
            {
                Object.Destroy(_plugin);
                _plugin = null;
            }
        }

        /// <summary>
        /// Fells the tree and returns what the game logged
        /// </summary>
        private static string Fell(string treeName)
        {
            // ZLog writes to Console, so output is captured here and restored in finally, even if
            // felling throws.
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);

            try
            {
                Program.FellTree(treeName);
            }
            finally
            {
                Console.SetOut(console);
            }

            return log.ToString();
        }

        private static int Count(string log, string itemName)
        {
            // Matching the "(" of "(Clone)" keeps Wood from matching a longer item name that
            // begins with it.
            return Regex.Matches(log, $" dropped {itemName}\\(").Count;
        }
    }
}
