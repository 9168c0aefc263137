/*
 * Checks what the skin plug-in adds to the game's bodies by running the example host's steps by
 * hand. The static constructor creates the plug-in once, so its Awake runs once per process. Each
 * test then calls Game for fresh bodies and installed plug-in GUIDs, and Init to run
 * BodyCatalog.Init with console output captured. Skins, Model and Renderers read the resulting
 * catalog back, and AssertAdded compares the appended skins with expected names, base skins,
 * display names, icons and meshes. Chainloader.PluginInfos, the catalog and the language table are
 * static and shared by all tests, so each test rebuilds the catalog before reading it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using RobloxSkinPack.Example;
using RoR2;
using UnityEngine;
using Xunit;

namespace RobloxSkinPack.Tests
{
    /// <summary>
    /// The plug-in as the start hosts it. The loader creates the plug-in once in a game session, so
    /// once in this process; each test then builds a fresh game and runs BodyCatalog.Init.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// A static constructor runs once, before the first test uses the class. This matches the
        /// loader's single creation per session, since each AddComponent call runs the plug-in's
        /// Awake again.
        /// </summary>
        static JobTests()
        {
            Program.LoadPlugin();
        }

        /// <summary>The game's bodies, with these plug-ins loaded.</summary>
        private static List<GameObject> Game(params string[] plugins)
        {
            // InstallPlugins only adds entries, so clearing first keeps an earlier test's GUIDs
            // from counting as loaded here.
            Chainloader.PluginInfos.Clear();
            return Program.InstallPlugins(plugins);
        }

        /// <summary>Runs BodyCatalog.Init on the bodies and returns what was logged.</summary>
        private static string Init(List<GameObject> bodies)
        {
            // Debug.LogWarning and LogError write to the console, so redirecting it captures the
            // log; the finally restores the real output even when Init throws.
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                BodyCatalog.Init(bodies);
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        /// <summary>
        /// An unknown body name gives index -1, which GetBodySkins cannot index.
        /// </summary>
        private static SkinDef[] Skins(string body)
        {
            return BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body));
        }

        private static GameObject Model(string body)
        {
            // Follows the ModelLocator to the model object, which carries the ModelSkinController
            // and the CharacterModel.
            return BodyCatalog.FindBodyPrefab(body).GetComponent<ModelLocator>().modelTransform.gameObject;
        }

        /// <summary>The body's renderers[i] as the jobs count them: for the Paladin, its CharacterModel's renderer infos.</summary>
        private static Renderer[] Renderers(string body)
        {
            GameObject model = Model(body);
            // For the other bodies the renderers come in hierarchy order, which BodyPrefabs.Create
            // makes equal to the CharacterModel order; for example, HuntressBody index 10 is its
            // eleventh child renderer.
            return body == "RobPaladinBody"
                ? model.GetComponent<CharacterModel>().baseRendererInfos.Select(info => info.renderer).ToArray()
                : model.GetComponentsInChildren<Renderer>(true);
        }

        /// <summary>
        /// The body's skins after its own ones are the named skins, each on its own skin of that
        /// index, with its icon, display name and meshes; the model's controller holds the same skins.
        /// </summary>
        private static void AssertAdded(string body, int ownSkins, params (string name, int baseSkin, string displayName, (string mesh, int renderer)[] meshes)[] added)
        {
            SkinDef[] skins = Skins(body);
            // Same rather than Equal: the catalog and the model's controller must share one array,
            // so the appended skins show in both.
            Assert.Same(skins, Model(body).GetComponent<ModelSkinController>().skins);
            // Only skins past the body's own count are compared, in order; CommandoBody has 2 own
            // skins, so skins[2] and skins[3] must be CommandoDefaultSkin and CommandoHornetSkin.
            Assert.Equal(added.Select(a => a.name), skins.Skip(ownSkins).Select(s => s.name));
            Renderer[] renderers = Renderers(body);
            for (int i = 0; i < added.Length; i++)
            {
                SkinDef skin = skins[ownSkins + i];
                // baseSkin indexes the full array, so 0 is the body's first own skin, and each
                // added skin must have exactly that one base.
                Assert.Equal(new[] { skins[added[i].baseSkin] }, skin.baseSkins);
                Assert.Equal(added[i].displayName, Language.GetString(skin.nameToken, "en"));
                Assert.Equal(added[i].name + "Icon", skin.icon.name);
                // Meshes are compared as ordered pairs of mesh name and renderer, with each
                // renderer index resolved through Renderers.
                Assert.Equal(added[i].meshes.Select(m => (m.mesh, renderers[m.renderer])), skin.meshReplacements.Select(m => (m.mesh.name, m.renderer)));
            }
        }

        [Fact]
        public void AwakeSwapsTheBundleShadersAndRegistersTheDisplayNames()
        {
            // Reads the plug-in's private static list by reflection; it reflects the single Awake
            // run from the static constructor.
            var materials = (List<Material>)typeof(RobloxSkinPackPlugin)
                .GetField("materialsWithRoRShader", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(new[] { "matDefaultHuntress", "matArcticHuntress", "matBanditDefault" }, materials.ConvertAll(m => m.name));
            // Shader.Find returns the one instance in the loaded array, so Same proves each
            // material got the game's own shader.
            Assert.All(materials, m => Assert.Same(Shader.Find("Hopoo Games/Deferred/Standard"), m.shader));

            // Both the default lookup and "en" must give the text, so the name must be registered
            // for both.
            Assert.Equal("Roblox Aphelian", Language.GetString("GARSALIX_SKIN_PALADINCLAYSKIN_NAME"));
            Assert.Equal("Roblox Aphelian", Language.GetString("GARSALIX_SKIN_PALADINCLAYSKIN_NAME", "en"));
            Assert.Equal("Roblox EOD Tech", Language.GetString("GARSALIX_SKIN_ENGIMILITARYSKIN_NAME", "en"));
        }

        [Fact]
        public void SurvivorSkinsAreAppendedToCommandoHuntressAndArtificer()
        {
            // An empty log means no skin failed to be added.
            Assert.Equal("", Init(Game()));

            AssertAdded("CommandoBody", 2,
                ("CommandoDefaultSkin", 0, "Roblox Default", new[] { ("RobloxMandoDefault", 2) }),
                ("CommandoHornetSkin", 1, "Roblox Hornet", new[] { ("RobloxMandoHornet", 2) }));
            AssertAdded("HuntressBody", 2,
                ("HuntressDefaultSkin", 0, "Roblox Default", new[] { ("RoHuntressDefault", 10) }),
                ("HuntressArcticSkin", 0, "Roblox Arctic", new[] { ("RoHuntressArctic", 10) }));
            AssertAdded("MageBody", 2,
                ("ArtificerDefaultSkin", 0, "Roblox Default", new[] { ("ArtificerDefaultRoblox", 7), ("ClothDefaultRoblox", 6) }),
                ("ArtificerChromeSkin", 1, "Roblox Chrome", new[] { ("ArtificerChromeRoblox", 7), ("ClothChromeRoblox", 6) }));

            // The Huntress materials are the ones whose shader Awake swapped.
            Renderer huntressRenderer = Renderers("HuntressBody")[10];
            // Single requires each added Huntress skin to set exactly one renderer's material.
            Assert.Equal(new[] { ("matDefaultHuntress", huntressRenderer), ("matArcticHuntress", huntressRenderer) },
                Skins("HuntressBody").Skip(2).Select(s => (s.rendererInfos.Single().defaultMaterial.name, s.rendererInfos.Single().renderer)));
            Assert.All(Skins("HuntressBody").Skip(2), s => Assert.Same(Shader.Find("Hopoo Games/Deferred/Standard"), s.rendererInfos[0].defaultMaterial.shader));
        }

        [Fact]
        public void EngineerSkinsPointAtTheMatchingTurretSkins()
        {
            // The log is not checked here; AssertAdded fails on any missing skin.
            Init(Game());

            AssertAdded("EngiTurretBody", 2,
                ("EngiDefStaticTurret", 0, "Roblox Default Mobility Turret", new[] { ("EngiStatMesh", 0) }),
                ("EngiMilStaticTurret", 1, "Roblox Default Mobility Turret", new[] { ("EngiStatMesh", 0) }));
            AssertAdded("EngiWalkerTurretBody", 2,
                ("EngiDefMobileTurret", 0, "Roblox Default Mobility Turret", new[] { ("EngiMobMesh", 0) }),
                ("EngiMilMobileTurret", 1, "Roblox Default Mobility Turret", new[] { ("EngiMobMesh", 0) }));
            AssertAdded("EngiBody", 2,
                ("EngiDefaultSkin", 0, "Roblox Default", new[] { ("EngiDefaultRoblox", 4) }),
                ("EngiMilitarySkin", 1, "Roblox EOD Tech", new[] { ("EngiMilitaryRoblox", 4) }));

            GameObject staticTurret = BodyCatalog.FindBodyPrefab("EngiTurretBody"), mobileTurret = BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody");
            // Each Engineer skin must point both turrets at the turret skin with the same index:
            // skin 2 at turret skin 2, skin 3 at turret skin 3.
            Assert.Equal(new[] { (staticTurret, Skins("EngiTurretBody")[2]), (mobileTurret, Skins("EngiWalkerTurretBody")[2]) },
                Skins("EngiBody")[2].minionSkinReplacements.Select(m => (m.minionBodyPrefab, m.minionSkin)));
            Assert.Equal(new[] { (staticTurret, Skins("EngiTurretBody")[3]), (mobileTurret, Skins("EngiWalkerTurretBody")[3]) },
                Skins("EngiBody")[3].minionSkinReplacements.Select(m => (m.minionBodyPrefab, m.minionSkin)));
        }

        [Fact]
        public void OptionalBodiesGetTheirSkinsOnlyWhileTheirPluginIsLoaded()
        {
            // These GUIDs make InstallPlugins add BanditReloadedBody and RobPaladinBody.
            string[] plugins = { "com.Moffein.BanditReloaded_v3", "com.rob.Paladin" };
            Assert.Equal("", Init(Game(plugins)));

            AssertAdded("BanditReloadedBody", 2,
                ("BanditReloadedSkin", 0, "Roblox Default", new[] { ("DefaultBanditRoblox", 3), ("DefaultCoatRoblox", 4) }));
            Renderer[] bandit = Renderers("BanditReloadedBody");
            Assert.Equal(new[] { ("matBanditDefault", bandit[3]), ("matBanditDefault", bandit[4]) },
                Skins("BanditReloadedBody")[2].rendererInfos.Select(r => (r.defaultMaterial.name, r.renderer)));

            // The Paladin has 4 own skins, so its added skins start at index 4 and take bases 0 to
            // 3.
            AssertAdded("RobPaladinBody", 4,
                ("PaladinDefaultSkin", 0, "Roblox Default", new[] { ("DefaultPaladinRoblox", 1) }),
                ("PaladinLunarSkin", 1, "Roblox Lunar", new[] { ("LunarPaladinRoblox", 1) }),
                ("PaladinCorruptedSkin", 2, "Roblox Corruption", new[] { ("corruptedPaladinRoblox", 1) }),
                ("PaladinClaySkin", 3, "Roblox Aphelian", new[] { ("ClayPaladinRoblox", 1) }));

            // The bodies are in the game, but their plug-ins are not loaded.
            List<GameObject> bodies = Game(plugins);
            // Clearing after Game keeps the bodies in the game but unloads their plug-ins, so only
            // the own skins may remain: 2 and 4.
            Chainloader.PluginInfos.Clear();
            Assert.Equal("", Init(bodies));
            Assert.Equal(2, Skins("BanditReloadedBody").Length);
            Assert.Equal(4, Skins("RobPaladinBody").Length);
        }

        [Fact]
        public void AFailingSkinIsLoggedAndTheOthersAreStillAdded()
        {
            List<GameObject> bodies = Game();
            // With MageBody absent from the catalog, both Artificer skins are expected to fail.
            bodies.RemoveAll(body => body.name == "MageBody");
            string[] log = Init(bodies).Split(Environment.NewLine);

            foreach (string skin in new[] { "ArtificerDefaultSkin", "ArtificerChromeSkin" })
            {
                int warning = Array.IndexOf(log, "[Warning] Failed to add \"" + skin + "\" skin to \"MageBody\"");
                // The error must be on the line directly after its warning; a missing warning
                // gives index -1, and log[0] is checked instead.
                Assert.StartsWith("[Error] System.NullReferenceException", log[warning + 1]);
            }
            Assert.Equal(2, log.Count(line => line.StartsWith("[Warning]")));
            // 4 is 2 own skins plus 2 added, so the Artificer failures must not stop the other
            // bodies' skins.
            Assert.Equal(new[] { 4, 4, 4, 4, 4 }, new[] { "CommandoBody", "HuntressBody", "EngiBody", "EngiTurretBody", "EngiWalkerTurretBody" }.Select(b => Skins(b).Length));
        }
    }
}
