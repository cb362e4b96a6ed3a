// Stand-in for the game's assembly_valheim.dll, which can't be had here: only the members that the
// plug-in and the example call, and a TreeBase.RPC_Damage whose IL keeps the layout the plug-in's
// transpiler relies on.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// A hit on something that can be damaged
/// </summary>
public class HitData
{
    public float m_damage;
}

/// <summary>
/// The items something drops
/// </summary>
public class DropTable
{
    public List<GameObject> m_drops = new List<GameObject>();

    /// <summary>
    /// A new list of the items to drop, which the caller may change
    /// </summary>
    public List<GameObject> GetDropList()
    {
        return new List<GameObject>(m_drops);
    }
}

/// <summary>
/// A tree that falls and drops its items once its health is gone
/// </summary>
public class TreeBase : MonoBehaviour
{
    public float m_health = 1f;

    public DropTable m_dropWhenDestroyed = new DropTable();

    /// <summary>
    /// The drop list must be stored in local slot 4 by the instruction right after GetDropList(),
    /// and only then spawned: the plug-in's transpiler hooks in there.
    /// </summary>
    public void RPC_Damage(long sender, HitData hit)
    {
        var damage = hit.m_damage;
        var health = m_health - damage;
        m_health = health;

        if (health > 0f)
        {
            return;
        }

        var treeName = name;
        var dropTable = m_dropWhenDestroyed;
        var dropList = dropTable.GetDropList();

        foreach (var item in dropList)
        {
            var spawned = Object.Instantiate(item);
            ZLog.Log($"{treeName} dropped {spawned.name}");
        }
    }
}

/// <summary>
/// The game's database of item prefabs
/// </summary>
public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The item prefab of that name, or null
    /// </summary>
    public GameObject GetItemPrefab(string name)
    {
        return m_items.Find(x => x.name == name);
    }
}

/// <summary>
/// The game's log, to the console
/// </summary>
public static class ZLog
{
    public static void Log(object o)
    {
        Console.WriteLine(o);
    }

    public static void LogError(object o)
    {
        Console.WriteLine(o);
    }
}
