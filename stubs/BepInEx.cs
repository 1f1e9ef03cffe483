// Stand-in for BepInEx, the plugin loader, with a plain text config and its Harmony build's CreateAndPatchAll.
using System.Globalization;
using System.Reflection;

namespace BepInEx
{
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID = GUID, Name = Name, Version = Version;
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Each read builds a new ConfigFile on the same path, unlike BepInEx, which creates one
        /// ConfigFile when the plugin is constructed and keeps it.
        /// </summary>
        protected Configuration.ConfigFile Config => new(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T> { public T Value; }

    public class ConfigFile(string path)
    {
        // A key that its section lacks is written there with its default and description.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            List<string> lines = File.Exists(path) ? [.. File.ReadAllLines(path)] : [];
            if (!lines.Contains($"[{section}]")) lines.Add($"[{section}]");
            int at = lines.IndexOf($"[{section}]");
            while (++at < lines.Count && !lines[at].StartsWith('['))
                if (lines[at].Split('=', 2) is [var name, var value] && name.Trim() == key)
                    return new() { Value = (T)Convert.ChangeType(value.Trim(), typeof(T), CultureInfo.InvariantCulture) };
            lines.InsertRange(at, ["", "# " + description, FormattableString.Invariant($"{key} = {defaultValue}")]);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return new() { Value = defaultValue };
        }
    }
}

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        extension(Harmony)
        {
            public static Harmony CreateAndPatchAll(Type type)
            {
                var harmony = new Harmony(type.FullName);
                harmony.CreateClassProcessor(type).Patch();
                return harmony;
            }
        }
    }
}
