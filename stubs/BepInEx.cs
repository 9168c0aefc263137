// Stand-in for the BepInEx mod loader (a host program, not rebuilt): the attributes the plug-in
// carries and the loader's table of loaded plug-ins.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BepInEx
{
    /// <summary>The base of every plug-in; the loader adds it to a GameObject, which runs its Awake.</summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags)
        {
        }
    }

    /// <summary>A loaded plug-in, as the loader lists it.</summary>
    public class PluginInfo
    {
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>The loaded plug-ins by GUID.</summary>
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}
