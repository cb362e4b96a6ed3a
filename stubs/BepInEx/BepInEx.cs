// Stand-in for the BepInEx mod loader's BepInEx.dll, which can't be had here: only the members that
// the plug-in and the example call. The config file is read and written for real by ini-parser.
using System;
using System.ComponentModel;
using System.IO;
using IniParser;
using IniParser.Model;
using UnityEngine;

namespace BepInEx
{
    /// <summary>
    /// Names the plug-in; its GUID names the plug-in's config file
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
        }

        public string GUID { get; }
    }

    /// <summary>
    /// The game process the plug-in is meant for
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName)
        {
        }
    }

    /// <summary>
    /// The base of every plug-in, whose Config is BepInEx/config/GUID.cfg under the game's folder
    /// </summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));

            Config = new Configuration.ConfigFile(
                                                  Path.Combine(
                                                               AppContext.BaseDirectory, "BepInEx", "config",
                                                               info.GUID + ".cfg"));
        }

        public Configuration.ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// One setting, read from the config file when it was bound
    /// </summary>
    public class ConfigEntry<T>
    {
        internal ConfigEntry(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>
    /// A config file of sections and keys
    /// </summary>
    public class ConfigFile
    {
        private readonly string _path;

        private readonly FileIniDataParser _parser = new FileIniDataParser();

        private readonly IniData _data;

        public ConfigFile(string path)
        {
            _path = path;
            _data = File.Exists(path) ? _parser.ReadFile(path) : new IniData();
        }

        /// <summary>
        /// Reads the key's value from the file; an absent key is written with its default and
        /// description
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var converter = TypeDescriptor.GetConverter(typeof(T));
            var value = _data[section][key];

            if (value != null)
            {
                return new ConfigEntry<T>((T)converter.ConvertFromInvariantString(value));
            }

            _data[section].AddKey(key, converter.ConvertToInvariantString(defaultValue));
            _data[section].GetKeyData(key).Comments.Add(" " + description);
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            _parser.WriteFile(_path, _data);

            return new ConfigEntry<T>(defaultValue);
        }
    }
}
