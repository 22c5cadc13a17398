// Stand-in for BepInEx, the mod loader (a host program, not served here): only what the plug-in
// calls. A plug-in gets its Info, Logger and Config from its BepInPlugin attribute, as the loader does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID { get; } = GUID;
        public string Name { get; } = Name;
        public string Version { get; } = Version;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        /// <summary>
        /// This stub discards both arguments. In BepInEx the attribute stores the GUID and flags,
        /// and the loader checks them before loading the plug-in.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }

        public enum DependencyFlags { HardDependency = 1 }
    }

    public class PluginInfo
    {
        public string Location { get; internal set; }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Info = new PluginInfo { Location = GetType().Assembly.Location };
            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", metadata.GUID + ".cfg"));
        }

        public PluginInfo Info { get; }
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>(T value)
    {
        public T Value { get; set; } = value;
    }

    // The settings file: `Key = value` lines under `[Section]`; a key it lacks is written there
    // with its default and description.
    public class ConfigFile(string configPath)
    {
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            // This stub re-reads the file on every Bind. BepInEx's ConfigFile loads the file once
            // when it is created and keeps its entries in memory.
            List<string> lines = File.Exists(configPath) ? [.. File.ReadAllLines(configPath)] : [];
            int start = lines.IndexOf($"[{section}]");
            if (start < 0)
            {
                start = lines.Count;
                lines.AddRange([$"[{section}]", ""]);
            }
            int end = lines.FindIndex(start + 1, line => line.StartsWith('['));
            if (end < 0)
                end = lines.Count;
            for (int i = start + 1; i < end; i++)
            {
                string[] pair = lines[i].Split('=', 2);
                if (pair.Length == 2 && pair[0].Trim() == key)
                    return new ConfigEntry<T>((T)Convert.ChangeType(pair[1].Trim(), typeof(T)));
            }
            lines.InsertRange(end, [$"## {description}", $"{key} = {defaultValue.ToString().ToLowerInvariant()}", ""]);
            Directory.CreateDirectory(Path.GetDirectoryName(configPath));
            File.WriteAllLines(configPath, lines);
            return new ConfigEntry<T>(defaultValue);
        }
    }
}
