using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using RoR2;
using UnityEngine;

namespace RobloxSkinPack.Example
{
    /// <summary>
    /// The example host: does the loader's part (creates the plug-in) and the game's part (its
    /// bodies, then BodyCatalog.Init), and prints every body's skins.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            List<GameObject> bodies = InstallPlugins(args);
            LoadPlugin();
            BodyCatalog.Init(bodies);
            foreach (GameObject body in bodies)
            {
                PrintSkins(body);
            }
        }

        /// <summary>
        /// Treats each GUID as an installed plug-in; the BanditReloaded and Paladin plug-ins bring
        /// their body. Returns the game's bodies.
        /// </summary>
        public static List<GameObject> InstallPlugins(string[] pluginGuids)
        {
            List<GameObject> bodies = BodyPrefabs.Vanilla();
            foreach (string guid in pluginGuids)
            {
                Chainloader.PluginInfos[guid] = new PluginInfo();
                if (guid == "com.Moffein.BanditReloaded_v3")
                {
                    bodies.Add(BodyPrefabs.Create("BanditReloadedBody", 2, 5));
                }
                if (guid == "com.rob.Paladin")
                {
                    bodies.Add(BodyPrefabs.Create("RobPaladinBody", 4, 2));
                }
            }
            return bodies;
        }

        /// <summary>Creates the plug-in on a GameObject as the loader does, which runs its Awake.</summary>
        public static void LoadPlugin()
        {
            new GameObject("RobloxSkinPack").AddComponent<RobloxSkinPackPlugin>();
        }

        private static void PrintSkins(GameObject body)
        {
            Console.WriteLine(body.name);
            foreach (SkinDef skin in BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body)))
            {
                // The body's own skins are only named.
                if (skin.nameToken == null)
                {
                    Console.WriteLine("  " + skin.name);
                    continue;
                }
                Console.WriteLine($"  {skin.name} \"{Language.GetString(skin.nameToken, "en")}\" (base: {string.Join(", ", skin.baseSkins.Select(b => b.name))}; icon: {skin.icon?.name})");
                foreach (SkinDef.MeshReplacement mesh in skin.meshReplacements)
                {
                    Console.WriteLine($"    mesh {mesh.mesh?.name} on {mesh.renderer.name}");
                }
                foreach (CharacterModel.RendererInfo info in skin.rendererInfos)
                {
                    Console.WriteLine($"    material {info.defaultMaterial?.name} ({info.defaultMaterial?.shader?.name}) on {info.renderer.name}");
                }
                foreach (SkinDef.MinionSkinReplacement minion in skin.minionSkinReplacements)
                {
                    Console.WriteLine($"    minion skin {minion.minionSkin.name} of {minion.minionBodyPrefab.name}");
                }
            }
        }
    }
}
