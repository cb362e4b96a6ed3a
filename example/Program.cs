// The start: plays the BepInEx loader and the game, which can't be had here, so that the plug-in's
// jobs run: load, tree drops and unload.
using System;
using System.IO;
using TreeDrops;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// The plug-in's config file, under the program's folder as under the game's
        /// </summary>
        public static readonly string ConfigPath = Path.Combine(
                                                                AppContext.BaseDirectory, "BepInEx", "config",
                                                                PluginInfo.GUID + ".cfg");

        /// <summary>
        /// Usage: example TREE...
        /// Fells each named tree with the plug-in loaded, then again once it is destroyed
        /// </summary>
        public static void Main(string[] args)
        {
            StartGame();

            var plugin = LoadPlugin();
            Console.WriteLine($"Plug-in loaded, config: {ConfigPath}");

            foreach (var treeName in args)
            {
                FellTree(treeName);
            }

            Object.Destroy(plugin);
            Console.WriteLine("Plug-in destroyed");

            foreach (var treeName in args)
            {
                FellTree(treeName);
            }
        }

        /// <summary>
        /// Wakes the game's ObjectDB with the items that the plug-in and the trees drop
        /// </summary>
        public static void StartGame()
        {
            var objectDB = new GameObject("ObjectDB").AddComponent<ObjectDB>();

            foreach (var itemName in new[] { "Wood", "Resin", "Feathers", "BeechSeeds", "PineCone", "FirCone" })
            {
                objectDB.m_items.Add(new GameObject(itemName));
            }
        }

        /// <summary>
        /// Loads the plug-in as the loader does, which sends it Awake
        /// </summary>
        public static Plugin LoadPlugin()
        {
            return new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        }

        /// <summary>
        /// Spawns the tree as the game does, with two Wood as its own drops, and hits it until it
        /// falls
        /// </summary>
        public static void FellTree(string treeName)
        {
            var tree = Object.Instantiate(new GameObject(treeName)).AddComponent<TreeBase>();
            var wood = ObjectDB.instance.GetItemPrefab("Wood");
            tree.m_dropWhenDestroyed.m_drops.AddRange(new[] { wood, wood });

            while (tree.m_health > 0f)
            {
                tree.RPC_Damage(0, new HitData { m_damage = 0.4f });
            }
        }
    }
}
