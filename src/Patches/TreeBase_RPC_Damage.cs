/*
 * Replaces the items a tree drops in TreeBase.RPC_Damage with amounts taken from the configured
 * settings. Harmony passes the game method's IL to Transpiler, which injects a call to
 * OnBeforeDrop right after the drop list is fetched and hands it the tree and that list.
 * OnBeforeDrop finds the tree type by object name, clears the list and refills it with new item
 * instances. Trees it does not recognise keep the game's own drops.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using UnityEngine;

namespace TreeDrops.Patches
{
    /// <summary>
    /// Harmony finds the game's TreeBase.RPC_Damage by name, and Plugin.Awake applies this class
    /// through PatchAll.
    /// </summary>
    [HarmonyPatch(typeof(TreeBase), "RPC_Damage")]
    public class TreeBase_RPC_Damage
    {
        /// <summary>
        /// This is looked up once by name with private static flags, so it must keep matching the
        /// OnBeforeDrop declaration below for the injected call to have a target.
        /// </summary>
        private static readonly MethodInfo _onDropMethod = typeof(TreeBase_RPC_Damage)
                                                           .GetMethod(
                                                                      "OnBeforeDrop", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// This is the Transpiler Function for the patch:
        /// It works by matching a particular pattern of IL Code
        /// And then injecting a custom method call
        /// </summary>
        /// <param name="instructions">The IL Code of the target method</param>
        /// <returns>The modified IL Code of the target method</returns>
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            // Modify Game Code
            var codes = new List<CodeInstruction>(instructions);

            // The loop also passes over the instructions it has just inserted, but they never
            // match the test. Every matching call site gets its own injected call, and with no
            // match the IL comes back unchanged.
            for (var i = 0; i < codes.Count; i++)
            {
                // The call is found by comparing the operand's string form with the full
                // signature, so any change to the game method's name or return type stops the
                // match and leaves the method unpatched.
                var code = codes[i];

                // Look for call to GetDropList()
                if (code.opcode == OpCodes.Callvirt
                    && code.operand.ToString() == "System.Collections.Generic.List`1[UnityEngine.GameObject] GetDropList()")
                {
                    // Insert custom code after the offset
                    var customCode = new[]
                                     {
                                         new CodeInstruction(OpCodes.Ldarg, 0),
                                         new CodeInstruction(OpCodes.Ldloc, 4),
                                         new CodeInstruction(OpCodes.Call, _onDropMethod)
                                     };

                    // Inserting at i + 2 puts the injected code after the GetDropList call and the
                    // instruction that follows it. That code pushes argument 0 (the TreeBase
                    // instance) and local slot 4 as OnBeforeDrop's two arguments, so slot 4 must
                    // already hold the fetched drop list at that point.
                    codes.InsertRange(i + 2, customCode);
                }
            }

            return codes;
        }

        /// <summary>
        /// This is called by the transpiler function
        /// And simply takes the parameter and custom defines the tree's drop list
        /// </summary>
        /// <param name="instance">The type this function was called on</param>
        /// <param name="dropList">The target method's drop list</param>
        private static void OnBeforeDrop(TreeBase instance, List<GameObject> dropList)
        {
            // Maps item prefab names to a (min, max) range stored in a Vector2's x and y. Each
            // case adds distinct keys, because Add throws on a duplicate.
            var treeDrops = new Dictionary<string, Vector2>();

            // Unity appends "(Clone)" to the names of instantiated objects, so it is stripped
            // before comparing against the plain names below.
            var treeName = instance.name.Replace("(Clone)", string.Empty);

            switch (treeName)
            {
                case "Beech1":
                {
                    treeDrops.Add(
                                  "Resin",
                                  new Vector2(Settings.BeechResinMin.Value, Settings.BeechResinMax.Value));

                    treeDrops.Add(
                                  "Feathers",
                                  new Vector2(
                                              Settings.BeechFeathersMin.Value, Settings.BeechFeathersMax.Value));

                    treeDrops.Add(
                                  "BeechSeeds",
                                  new Vector2(Settings.BeechSeedsMin.Value, Settings.BeechSeedsMax.Value));

                    break;
                }

                case "Birch1":
                case "Birch2":
                {
                    treeDrops.Add(
                                  "Resin",
                                  new Vector2(Settings.BirchResinMin.Value, Settings.BirchResinMax.Value));

                    break;
                }

                case "PineTree_01":
                {
                    treeDrops.Add(
                                  "Resin",
                                  new Vector2(Settings.PineTreeResinMin.Value, Settings.PineTreeResinMax.Value));

                    treeDrops.Add(
                                  "Feathers",
                                  new Vector2(
                                              Settings.PineTreeFeathersMin.Value, Settings.PineTreeFeathersMax.Value));

                    treeDrops.Add(
                                  "PineCone",
                                  new Vector2(Settings.PineTreeConesMin.Value, Settings.PineTreeConesMax.Value));

                    break;
                }

                case "FirTree":
                {
                    treeDrops.Add("Resin", new Vector2(Settings.FirTreeResinMin.Value, Settings.FirTreeResinMax.Value));

                    treeDrops.Add(
                                  "Feathers",
                                  new Vector2(
                                              Settings.FirTreeFeathersMin.Value, Settings.FirTreeFeathersMax.Value));

                    treeDrops.Add("FirCone", new Vector2(Settings.FirTreeConesMin.Value, Settings.FirTreeConesMax.Value));

                    break;
                }

                // Unrecognised trees return before the list is cleared, so the game's drops stay
                // as they are. The error is logged only when there was something to drop, and it
                // lists the item names.
                default:
                {
                    if (dropList.Count > 0)
                    {
                        ZLog.LogError(
                                      $"[TreeDrops] Unknown Tree: [{treeName}], Items: {string.Join(", ", dropList.Select(x => x.name))}");
                    }

                    return;
                }
            }

            dropList.Clear();

            // Entries whose configured maximum is zero or below are skipped, so a max of 0 turns
            // that item off.
            foreach (var drop in treeDrops.Where(x => x.Value.y > 0))
            {
                // A name missing from the item database is logged and skipped without affecting
                // the other entries.
                var prefab = ObjectDB.instance.GetItemPrefab(drop.Key);

                if (prefab == null)
                {
                    ZLog.LogError($"[TreeDrops] Could not find ItemDrop: {drop.Key}");

                    continue;
                }

                var amount = Random.Range(drop.Value.x, drop.Value.y);

                if (amount <= 0)
                {
                    continue;
                }

                // Random.Range on floats gives a real amount, and this loop runs that amount
                // rounded up. With min 0 and max 2, a roll of 1.3 runs i = 0 and 1 and yields two
                // items, and a roll of 0.2 still yields one. Only a roll of 0 or less, caught
                // above, yields none.
                for (var i = 0; i < amount; i++)
                {
                    dropList.Add(Object.Instantiate(prefab));
                }
            }
        }
    }
}
