using System.Collections.Generic;
using System.Reflection;
using RobloxSkinPack;
using RoR2;
using UnityEngine;
using Xunit;

namespace RobloxSkinPack.Tests
{
    public class JobTests
    {
        // The loader creates the plug-in once in a game session, so once in this test process.
        static JobTests()
        {
            new GameObject("RobloxSkinPack").AddComponent<RobloxSkinPackPlugin>();
        }

        [Fact]
        public void AwakeSwapsTheBundleShadersAndRegistersTheDisplayNames()
        {
            var materials = (List<Material>)typeof(RobloxSkinPackPlugin)
                .GetField("materialsWithRoRShader", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(new[] { "matDefaultHuntress", "matArcticHuntress", "matBanditDefault" }, materials.ConvertAll(m => m.name));
            Assert.All(materials, m => Assert.Equal("Hopoo Games/Deferred/Standard", m.shader?.name));

            Assert.Equal("Roblox Aphelian", Language.GetString("GARSALIX_SKIN_PALADINCLAYSKIN_NAME"));
            Assert.Equal("Roblox Aphelian", Language.GetString("GARSALIX_SKIN_PALADINCLAYSKIN_NAME", "en"));
            Assert.Equal("Roblox EOD Tech", Language.GetString("GARSALIX_SKIN_ENGIMILITARYSKIN_NAME", "en"));
        }
    }
}
