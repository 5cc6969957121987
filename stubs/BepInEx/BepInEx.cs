// Plain stand-in for the BepInEx loader and MonoMod's Hook type. The chain loader does only what
// BepInEx does for this mod: find the BaseUnityPlugin classes marked [BepInPlugin] in an assembly,
// make them and call their OnEnable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID, Name, Version;
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID; this.Name = Name; this.Version = Version;
        }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
    }

    namespace Bootstrap
    {
        public static class Chainloader
        {
            public static List<BaseUnityPlugin> LoadPlugins(Assembly assembly)
            {
                var plugins = new List<BaseUnityPlugin>();
                foreach (var type in assembly.GetTypes().Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<BepInPlugin>() != null))
                {
                    var plugin = (BaseUnityPlugin)Activator.CreateInstance(type);
                    type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null);
                    plugins.Add(plugin);
                }
                return plugins;
            }
        }
    }
}

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
    }
}
