// Stand-in for the BepInEx loader: plug-in attributes, paths and config files (read and written with ini-parser).
using System;
using System.ComponentModel;
using System.IO;
using IniParser;
using IniParser.Model;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour { }

    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The arguments are dropped here, while BepInEx keeps them as the plug-in's GUID, name and
        /// version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
    }

    public static class Paths
    {
        public static string ConfigPath;
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private string path;
        private FileIniDataParser parser = new FileIniDataParser();
        private IniData data;

        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            data = File.Exists(path) ? parser.ReadFile(path) : new IniData();
            if (saveOnInit) parser.WriteFile(path, data);
        }

        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            var converter = TypeDescriptor.GetConverter(typeof(T));
            data.Sections.AddSection(configDefinition.Section);
            var keys = data[configDefinition.Section];
            try
            {
                if (keys.ContainsKey(configDefinition.Key))
                    entry.Value = (T)converter.ConvertFromInvariantString(keys[configDefinition.Key]);
            }
            catch (Exception) { }
            // Values go through TypeDescriptor converters, so a bool is saved as False, where
            // BepInEx writes false.
            keys[configDefinition.Key] = converter.ConvertToInvariantString(entry.Value);
            keys.GetKeyData(configDefinition.Key).Comments = new() { configDescription.Description };
            parser.WriteFile(path, data);
            return entry;
        }
    }

    public class ConfigEntry<T>
    {
        public T Value;
    }

    public class ConfigDefinition
    {
        public string Section, Key;

        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }
    }

    public class ConfigDescription
    {
        public string Description;

        public ConfigDescription(string description) => Description = description;
    }
}
