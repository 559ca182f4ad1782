// Stand-in for the BepInEx mod loader: the members this project calls, doing their work.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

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
	public class BepInDependency(string DependencyGUID, BepInDependency.DependencyFlags Flags) : Attribute
	{
		public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
		public string DependencyGUID { get; } = DependencyGUID;
		public DependencyFlags Flags { get; } = Flags;
	}

	public class PluginInfo
	{
		public string Location { get; init; }
	}

	public abstract class BaseUnityPlugin : MonoBehaviour
	{
		public PluginInfo Info { get; }
		public ManualLogSource Logger { get; }
		public ConfigFile Config { get; }

		protected BaseUnityPlugin()
		{
			BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
			Info = new PluginInfo { Location = GetType().Assembly.Location };
			Logger = new ManualLogSource(metadata.Name);
			Config = new ConfigFile(Path.Combine("BepInEx", "config", metadata.GUID + ".cfg"));
			Chainloader.PluginInfos[metadata.GUID] = Info;
		}
	}
}

namespace BepInEx.Bootstrap
{
	public static class Chainloader
	{
		public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();

		// As Unity does for a new component: create each plugin in turn, then call its Awake.
		public static void Load(params Type[] pluginTypes)
		{
			// Types are created in the order given, with no assembly scanning and no dependency
			// sorting, unlike the BepInEx chainloader, which orders plugins by their
			// BepInDependency attributes.
			foreach (Type type in pluginTypes)
			{
				object plugin = Activator.CreateInstance(type);
				type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null);
			}
		}
	}
}

namespace BepInEx.Configuration
{
	public class ConfigFile
	{
		private readonly string path;
		private readonly Dictionary<string, string> saved = new();
		private readonly List<(string Section, ConfigEntryBase Entry)> entries = new();

		public ConfigFile(string path)
		{
			this.path = path;
			string section = "";
			foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : [])
			{
				string[] pair = line.Split('=', 2);
				if (line.StartsWith('['))
					section = line.Trim().Trim('[', ']');
				else if (pair.Length == 2)
					saved[section + "." + pair[0].Trim()] = pair[1].Trim();
			}
		}

		/// <summary>
		/// The description is ignored and never written to the file, whereas BepInEx writes it as a
		/// comment above the key in the .cfg file.
		/// </summary>
		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
		{
			T value = saved.TryGetValue(section + "." + key, out string text)
				? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
			ConfigEntry<T> entry = new(this, key, value);
			entries.Add((section, entry));
			Save();
			return entry;
		}

		internal void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, entries.GroupBy(e => e.Section).SelectMany(group =>
				group.Select(e => e.Entry.Key + " = " + Convert.ToString(e.Entry.BoxedValue, CultureInfo.InvariantCulture))
					.Prepend("[" + group.Key + "]").Append("")));
		}
	}

	public abstract class ConfigEntryBase(string key)
	{
		public string Key { get; } = key;
		public abstract object BoxedValue { get; }
	}

	public class ConfigEntry<T>(ConfigFile file, string key, T value) : ConfigEntryBase(key)
	{
		private T current = value;
		public event EventHandler SettingChanged;
		public override object BoxedValue => current;

		public T Value
		{
			get => current;
			set
			{
				if (EqualityComparer<T>.Default.Equals(current, value))
					return;
				current = value;
				file.Save();
				SettingChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource(string sourceName)
	{
		private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{sourceName,10}] {data}");
		public void LogDebug(object data) => Log("Debug", data);
		public void LogInfo(object data) => Log("Info", data);
		public void LogMessage(object data) => Log("Message", data);
		public void LogWarning(object data) => Log("Warning", data);
		public void LogError(object data) => Log("Error", data);
		public void LogFatal(object data) => Log("Fatal", data);
	}
}
