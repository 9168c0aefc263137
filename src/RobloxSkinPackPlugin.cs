/*
 * Adds extra character skins to the game, built from meshes, materials and icons in an asset
 * bundle embedded in the plugin assembly. Awake loads that bundle into a static field, gives three
 * bundled materials a game shader, registers display-name tokens and hooks body catalog
 * initialisation. When the catalog initialises, the hook first lets the game build it, then runs
 * one adder per skin. Each adder builds a skin definition from bundle assets and the body's
 * existing skins, appends it to the body's skin controller, and writes the grown array back into
 * the catalog's skin table. The turret skins must be added before the Engineer skins, because the
 * Engineer adders look up the turret skins in that table by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;

namespace RobloxSkinPack
{
/// <summary>
/// Identifies the plugin to BepInEx by GUID, display name and version. A GUID is also what
/// Chainloader.PluginInfos is keyed by, which is how the soft-dependency checks further down test
/// for other plugins.
/// </summary>
[BepInPlugin("com.GARSALIX.RobloxSkinPack", "Roblox Skin Pack", "1.5.5")]

[BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]

[R2API.Utils.NetworkCompatibility(R2API.Utils.CompatibilityLevel.NoNeedForSync, R2API.Utils.VersionStrictness.EveryoneNeedSameModVersion)]

[R2API.Utils.R2APISubmoduleDependency("LoadoutAPI", "LanguageAPI")]

[BepInDependency("com.rob.Paladin", BepInDependency.DependencyFlags.SoftDependency)]
[BepInDependency("com.Moffein.BanditReloaded_v3", BepInDependency.DependencyFlags.SoftDependency)]
public class RobloxSkinPackPlugin : BaseUnityPlugin
{
    /// <summary>
    /// Holds every mesh, icon and material the adders load. It is assigned once in Awake and read
    /// by all the static methods afterwards, so none of them may run before Awake has set it.
    /// </summary>
    private static AssetBundle assetBundle;
    /// <summary>
    /// Collects the three materials whose shader ReplaceShaders swaps. Entries are only ever added,
    /// once each, during Awake.
    /// </summary>
    private static readonly List<Material> materialsWithRoRShader = new List<Material>();
	
    /// <summary>
    /// Unity calls this once when the plugin component starts. Order matters: the bundle has to be
    /// loaded before ReplaceShaders reads from it. The skins themselves are not built here; only
    /// the hook that builds them later is installed.
    /// </summary>
    private void Awake()
    {
        // The string must match the embedded resource's manifest name exactly.
        // GetManifestResourceStream returns null when no resource has that name.
        using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RobloxSkinPack.gemorobloxskinpack"))
        {
            assetBundle = AssetBundle.LoadFromStream(stream);
        }

        // MonoMod hook: from now on each call to BodyCatalog.Init runs BodyCatalogInit, which
        // receives the original method as orig. Skins cannot be built in Awake, because every
        // adder reads body prefabs and the skin table from the catalog that Init fills.
        On.RoR2.BodyCatalog.Init += BodyCatalogInit;

        // Runs before any adder can. The Huntress and Bandit adders later load materials from the
        // bundle by the same paths.
        ReplaceShaders();
        // Each NameToken set in the adders has to be registered here under the identical key,
        // because a skin's displayed name is looked up through its token.
        AddLanguageTokens();
    }

    /// <summary>
    /// Swaps the shader on the three bundled materials that the adders use as RendererInfo
    /// materials. The other skins supply no RendererInfos, so they need no material here.
    /// </summary>
    private static void ReplaceShaders()
    {
        // All three calls use the same shader name. The name must match a shader available in the
        // running game exactly, or Shader.Find will not locate it.
        materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/HuntressSkins/matDefaultHuntress.mat", "Hopoo Games/Deferred/Standard"));
        materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/HuntressSkins/matArcticHuntress.mat", "Hopoo Games/Deferred/Standard"));
        materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/BanditSkins/matBanditDefault.mat", "Hopoo Games/Deferred/Standard"));
    }

    /// <summary>
    /// Loads the material at materialPath from the bundle, sets its shader to the one found by
    /// name, and returns that same material object. LoadAsset returns null for a path that is not
    /// in the bundle; the shader assignment then throws NullReferenceException, and nothing in
    /// Awake catches it. Shader.Find returns null when no shader has the given name.
    /// </summary>
    private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
    {
        Material material = assetBundle.LoadAsset<Material>(materialPath);
        // The shader is set on the material asset itself, so any renderer later given this
        // material draws it with the shader found here.
        material.shader = Shader.Find(shaderName);
        return material;
    }
	
    /// <summary>
    /// Registers display text for every NameToken the adders use. Each key is added twice: once
    /// through the overload without a language, and once explicitly for the "en" language. Keys
    /// must match the NameToken strings character for character; a mismatch leaves that skin
    /// without its text.
    /// </summary>
    private static void AddLanguageTokens()
    {
        // Commando keys come first; their NameTokens are set in the two Commando adders.
        LanguageAPI.Add("GARSALIX_SKIN_COMMANDODEFAULTSKIN_NAME", "Roblox Default");
        LanguageAPI.Add("GARSALIX_SKIN_COMMANDODEFAULTSKIN_NAME", "Roblox Default", "en");
        LanguageAPI.Add("GARSALIX_SKIN_COMMANDOHORNETSKIN_NAME", "Roblox Hornet");
        LanguageAPI.Add("GARSALIX_SKIN_COMMANDOHORNETSKIN_NAME", "Roblox Hornet", "en");
        // Huntress keys; their tokens are used by the two adders that also supply materials.
        LanguageAPI.Add("GARSALIX_SKIN_HUNTRESSDEFAULTSKIN_NAME", "Roblox Default");
        LanguageAPI.Add("GARSALIX_SKIN_HUNTRESSDEFAULTSKIN_NAME", "Roblox Default", "en");
        LanguageAPI.Add("GARSALIX_SKIN_HUNTRESSARCTICSKIN_NAME", "Roblox Arctic");
        LanguageAPI.Add("GARSALIX_SKIN_HUNTRESSARCTICSKIN_NAME", "Roblox Arctic", "en");
        LanguageAPI.Add("GARSALIX_SKIN_ARTIFICERDEFAULTSKIN_NAME", "Roblox Default");
        LanguageAPI.Add("GARSALIX_SKIN_ARTIFICERDEFAULTSKIN_NAME", "Roblox Default", "en");
        LanguageAPI.Add("GARSALIX_SKIN_ARTIFICERCHROMESKIN_NAME", "Roblox Chrome");
        LanguageAPI.Add("GARSALIX_SKIN_ARTIFICERCHROMESKIN_NAME", "Roblox Chrome", "en");
        // This key belongs to the adder that only runs when the Bandit plugin is loaded.
        // Registering it when that plugin is absent has no visible effect, since no skin refers to
        // it.
        LanguageAPI.Add("GARSALIX_SKIN_BANDITRELOADEDSKIN_NAME", "Roblox Default");
        LanguageAPI.Add("GARSALIX_SKIN_BANDITRELOADEDSKIN_NAME", "Roblox Default", "en");
        // The four Paladin keys, used only when the Paladin plugin is loaded.
        LanguageAPI.Add("GARSALIX_SKIN_PALADINDEFAULTSKIN_NAME", "Roblox Default");
        LanguageAPI.Add("GARSALIX_SKIN_PALADINDEFAULTSKIN_NAME", "Roblox Default", "en");
        LanguageAPI.Add("GARSALIX_SKIN_PALADINLUNARSKIN_NAME", "Roblox Lunar");
        LanguageAPI.Add("GARSALIX_SKIN_PALADINLUNARSKIN_NAME", "Roblox Lunar", "en");
        LanguageAPI.Add("GARSALIX_SKIN_PALADINCORRUPTEDSKIN_NAME", "Roblox Corruption");
        LanguageAPI.Add("GARSALIX_SKIN_PALADINCORRUPTEDSKIN_NAME", "Roblox Corruption", "en");
        LanguageAPI.Add("GARSALIX_SKIN_PALADINCLAYSKIN_NAME", "Roblox Aphelian");
        LanguageAPI.Add("GARSALIX_SKIN_PALADINCLAYSKIN_NAME", "Roblox Aphelian", "en");
        // The four turret keys all map to the same display text, so both sets of static and mobile
        // turret skins show one name; only the keys differ.
        LanguageAPI.Add("GARSALIX_SKIN_ENGIDEFSTATICTURRET_NAME", "Roblox Default Mobility Turret");
        LanguageAPI.Add("GARSALIX_SKIN_ENGIDEFSTATICTURRET_NAME", "Roblox Default Mobility Turret", "en");
        LanguageAPI.Add("GARSALIX_SKIN_ENGIDEFMOBILETURRET_NAME", "Roblox Default Mobility Turret");
        LanguageAPI.Add("GARSALIX_SKIN_ENGIDEFMOBILETURRET_NAME", "Roblox Default Mobility Turret", "en");
        LanguageAPI.Add("GARSALIX_SKIN_ENGIMILSTATICTURRET_NAME", "Roblox Default Mobility Turret");
        LanguageAPI.Add("GARSALIX_SKIN_ENGIMILSTATICTURRET_NAME", "Roblox Default Mobility Turret", "en");
        LanguageAPI.Add("GARSALIX_SKIN_ENGIMILMOBILETURRET_NAME", "Roblox Default Mobility Turret");
        LanguageAPI.Add("GARSALIX_SKIN_ENGIMILMOBILETURRET_NAME", "Roblox Default Mobility Turret", "en");
        // Engineer body keys. These are the skins whose minion replacements bring in the four
        // turret skins registered just above.
        LanguageAPI.Add("GARSALIX_SKIN_ENGIDEFAULTSKIN_NAME", "Roblox Default");
        LanguageAPI.Add("GARSALIX_SKIN_ENGIDEFAULTSKIN_NAME", "Roblox Default", "en");
        LanguageAPI.Add("GARSALIX_SKIN_ENGIMILITARYSKIN_NAME", "Roblox EOD Tech");
        LanguageAPI.Add("GARSALIX_SKIN_ENGIMILITARYSKIN_NAME", "Roblox EOD Tech", "en");
    }
    
    /// <summary>
    /// Target of the BodyCatalog.Init hook. It calls orig first, so the adders run against the
    /// catalog the original Init has built. Each adder catches its own exceptions, so a skin that
    /// fails is logged and skipped while the following adders still run.
    /// </summary>
    private static void BodyCatalogInit(On.RoR2.BodyCatalog.orig_Init orig)
    {
        orig();
        
        // Adders for the same body run one after another. Each appends at the end of that body's
        // skin array, so the skins added earlier keep their indexes and the original skins stay at
        // 0, 1 and so on.
        AddCommandoBodyCommandoDefaultSkinSkin();
        AddCommandoBodyCommandoHornetSkinSkin();
        AddHuntressBodyHuntressDefaultSkinSkin();
        AddHuntressBodyHuntressArcticSkinSkin();
        AddMageBodyArtificerDefaultSkinSkin();
        AddMageBodyArtificerChromeSkinSkin();
        AddBanditReloadedBodyBanditReloadedSkinSkin();
        AddRobPaladinBodyPaladinDefaultSkinSkin();
        AddRobPaladinBodyPaladinLunarSkinSkin();
        AddRobPaladinBodyPaladinCorruptedSkinSkin();
        AddRobPaladinBodyPaladinClaySkinSkin();
        // The four turret adders must stay ahead of the two Engineer adders, which look up turret
        // skins by name in the catalog table these adders write to. If a turret skin were missing,
        // First would throw and the whole Engineer skin would be skipped with a logged error.
        AddEngiTurretBodyEngiDefStaticTurretSkin();
        AddEngiWalkerTurretBodyEngiDefMobileTurretSkin();
        AddEngiTurretBodyEngiMilStaticTurretSkin();
        AddEngiWalkerTurretBodyEngiMilMobileTurretSkin();
        AddEngiBodyEngiDefaultSkinSkin();
        AddEngiBodyEngiMilitarySkinSkin();
    }
	
    /// <summary>
    /// Adds one skin to the body named in bodyName; the other adders repeat these steps with
    /// different assets, base skins and renderer indexes. The steps are: find the body prefab,
    /// reach its model through ModelLocator, take the model's ModelSkinController and renderers,
    /// and describe the skin in a SkinDefInfo. Then create the skin with LoadoutAPI, append it to
    /// the controller's array, and store that array in BodyCatalog's skins table.
    /// </summary>
    private static void AddCommandoBodyCommandoDefaultSkinSkin()
    {
        // bodyName has to be a body name the catalog knows. skinName becomes the new skin's Name
        // and also appears in the failure log.
        string bodyName = "CommandoBody";
        string skinName = "CommandoDefaultSkin";
        
        try
        {
            // A missing prefab, ModelLocator or skin controller shows up as an exception caught
            // below. At that point nothing has been changed yet, because the controller is only
            // modified after the SkinDefInfo has been built.
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            // Passing true includes inactive renderers, so the index used below counts every
            // Renderer under the model in hierarchy order. If the model's hierarchy changes,
            // renderers[2] can point at a different part or fall outside the array.
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            // The Commando default skin is layered on the body's first skin and replaces only the
            // mesh of the third renderer. Activations, materials, minion and projectile
            // replacements are passed as empty arrays rather than left null.
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\CommandoDefaultSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_COMMANDODEFAULTSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // An index outside the renderer array throws IndexOutOfRangeException
                        // while the SkinDefInfo is still being built, before the controller is
                        // touched, so the skin is only logged as failed.
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\RobloxMandoDefault.mesh"),
                        renderer = renderers[2]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            // Array.Resize allocates a longer array, copies the old entries into it, and stores it
            // back into the controller's field through ref. Example: a controller with 2 skins
            // becomes 3 long, with the old skins at 0 and 1 and a null at 2, which the next line
            // fills.
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            // Appending at the end keeps existing indexes stable. That is why later adders for the
            // same body can still use skins[0] or skins[1] as their base after this one has grown
            // the array.
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            // Uses R2API's reflection helper to read BodyCatalog's static field named skins, an
            // array holding one skin array per body index.
            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            // After Array.Resize the controller holds a new array object, so the catalog's slot
            // for this body has to be replaced. Otherwise catalog lookups such as GetBodySkins
            // would keep returning the old array without the new skin.
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            // Logs which skin and body failed as a warning, then the exception itself as an error.
            // The method then returns normally, so BodyCatalogInit goes on to the next adder.
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// The second Commando skin is built on skins[1]. Because the previous adder appended at the
    /// end, skins[1] is still the body's original second skin. Example: starting from 2 skins, the
    /// first Commando addition lands at index 2 and this one at index 3.
    /// </summary>
    private static void AddCommandoBodyCommandoHornetSkinSkin()
    {
        string bodyName = "CommandoBody";
        string skinName = "CommandoHornetSkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\CommandoHornetSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_COMMANDOHORNETSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[1],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // Uses the same renderer as the first Commando skin, so the two added
                        // skins change the same part and differ only in mesh, icon, token and base
                        // skin.
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\RobloxMandoHornet.mesh"),
                        renderer = renderers[2]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// The Huntress default skin is the first adder that also supplies a material. Its RendererInfo
    /// entry and its mesh replacement target the same renderer, so that renderer gets both the new
    /// mesh and a material whose shader was swapped in Awake.
    /// </summary>
    private static void AddHuntressBodyHuntressDefaultSkinSkin()
    {
        string bodyName = "HuntressBody";
        string skinName = "HuntressDefaultSkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            // Index 10 needs at least eleven renderers under the model, counting inactive ones.
            // With fewer, the SkinDefInfo construction throws IndexOutOfRangeException and the
            // skin is logged as failed.
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\HuntressDefaultSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_HUNTRESSDEFAULTSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = new[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // This path is the first one handled by ReplaceShaders. The entry also
                        // fixes shadow casting on and keeps overlays applied for renderers[10].
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/Resources/HuntressSkins/matDefaultHuntress.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[10]
                    }
                },
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\RoHuntressDefault.mesh"),
                        renderer = renderers[10]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// The Huntress arctic skin has the same shape as the Huntress default and uses the same base
    /// skin, skins[0]. Only the icon, token, material and mesh differ.
    /// </summary>
    private static void AddHuntressBodyHuntressArcticSkinSkin()
    {
        string bodyName = "HuntressBody";
        string skinName = "HuntressArcticSkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\HuntressArcticSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_HUNTRESSARCTICSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = new[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // The arctic material is the second path handled by ReplaceShaders.
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/Resources/HuntressSkins/matArcticHuntress.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[10]
                    }
                },
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\RoHuntressArctic.mesh"),
                        renderer = renderers[10]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// The Artificer default skin changes two parts: one mesh on renderers[7] and one on
    /// renderers[6]. It supplies no RendererInfos, so it sets no materials of its own.
    /// </summary>
    private static void AddMageBodyArtificerDefaultSkinSkin()
    {
        string bodyName = "MageBody";
        string skinName = "ArtificerDefaultSkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\ArtificerDefaultSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_ARTIFICERDEFAULTSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // Both indexes refer to the hierarchy-ordered array gathered above. Index
                        // 7 needs at least eight renderers; with fewer, the whole skin is skipped,
                        // not just one replacement.
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\ArtificerDefaultRoblox.mesh"),
                        renderer = renderers[7]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\ClothDefaultRoblox.mesh"),
                        renderer = renderers[6]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// The Artificer chrome skin is built on skins[1], the body's second original skin, and uses
    /// the same two renderer indexes as the default variant with its own pair of meshes.
    /// </summary>
    private static void AddMageBodyArtificerChromeSkinSkin()
    {
        string bodyName = "MageBody";
        string skinName = "ArtificerChromeSkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\ArtificerChromeSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_ARTIFICERCHROMESKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[1],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\ArtificerChromeRoblox.mesh"),
                        renderer = renderers[7]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\ClothChromeRoblox.mesh"),
                        renderer = renderers[6]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// Runs only when the plugin with the checked GUID is loaded. The return sits before the try
    /// block, so an absent plugin produces no log at all.
    /// </summary>
    private static void AddBanditReloadedBodyBanditReloadedSkinSkin()
    {
		// Chainloader.PluginInfos is keyed by plugin GUID. This key must match the soft dependency
		// declared on the class.
		if (!Chainloader.PluginInfos.ContainsKey("com.Moffein.BanditReloaded_v3")) return;
	
        string bodyName = "BanditReloadedBody";
        string skinName = "BanditReloadedSkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            // The Bandit skin gives two renderers, 3 and 4, both a material and a mesh. Both
            // RendererInfo entries load the same material asset, the third path handled by
            // ReplaceShaders.
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\BanditReloadedSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_BANDITRELOADEDSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0]
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = new[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/Resources/BanditSkins/matBanditDefault.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/Resources/BanditSkins/matBanditDefault.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[4]
                    }
                },
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // Each mesh goes to the same renderer as the RendererInfo with the same
                        // index above. Both entries of a pair must name the same renderer for the
                        // mesh and material to meet on one part.
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\DefaultBanditRoblox.mesh"),
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\DefaultCoatRoblox.mesh"),
                        renderer = renderers[4]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };

            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// The Paladin adders take their renderer list from CharacterModel.baseRendererInfos instead of
    /// the model hierarchy. As a result, renderers[1] means the second entry in that list, whatever
    /// its place among the model's children. The plugin check works the same way as for the Bandit
    /// skin.
    /// </summary>
    private static void AddRobPaladinBodyPaladinDefaultSkinSkin()
    {
		if (!Chainloader.PluginInfos.ContainsKey("com.rob.Paladin")) return;
	
        string bodyName = "RobPaladinBody";
        string skinName = "PaladinDefaultSkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();

            CharacterModel characterModel = model.GetComponent<CharacterModel>();
            // Projects each RendererInfo to its renderer and keeps the list order. The array has
            // exactly as many entries as baseRendererInfos, so index 1 needs at least two entries.
            Renderer[] renderers = characterModel.baseRendererInfos.Select(info => info.renderer).ToArray();
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\PaladinDefaultSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_PALADINDEFAULTSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0]
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // The mesh goes onto the second base renderer. No materials are supplied,
                        // so this skin changes only geometry.
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\DefaultPaladinRoblox.mesh"),
                        renderer = renderers[1]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// The Paladin lunar skin uses the same renderer as the other Paladin skins but is built on
    /// skins[1]. The four Paladin adders use base indexes 0, 1, 2 and 3 in that order.
    /// </summary>
    private static void AddRobPaladinBodyPaladinLunarSkinSkin()
    {
		if (!Chainloader.PluginInfos.ContainsKey("com.rob.Paladin")) return;
	
        string bodyName = "RobPaladinBody";
        string skinName = "PaladinLunarSkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();

            CharacterModel characterModel = model.GetComponent<CharacterModel>();
            Renderer[] renderers = characterModel.baseRendererInfos.Select(info => info.renderer).ToArray();
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\PaladinLunarSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_PALADINLUNARSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[1]
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\LunarPaladinRoblox.mesh"),
                        renderer = renderers[1]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// This adder reads skins[2] after two Paladin skins have already been appended. Example: on a
    /// body that started with exactly two skins, indexes 2 and 3 would by now hold the two added
    /// skins, so skins[2] would be the added default rather than an original skin, and no exception
    /// would occur.
    /// </summary>
    private static void AddRobPaladinBodyPaladinCorruptedSkinSkin()
    {
		if (!Chainloader.PluginInfos.ContainsKey("com.rob.Paladin")) return;
	
        string bodyName = "RobPaladinBody";
        string skinName = "PaladinCorruptedSkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();

            CharacterModel characterModel = model.GetComponent<CharacterModel>();
            Renderer[] renderers = characterModel.baseRendererInfos.Select(info => info.renderer).ToArray();
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\PaladinCorruptedSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_PALADINCORRUPTEDSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[2]
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\corruptedPaladinRoblox.mesh"),
                        renderer = renderers[1]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// The Paladin clay skin is built on skins[3], the highest base index of the four Paladin
    /// adders. With three original skins, that index would already hold a skin added by an earlier
    /// Paladin adder, for the reason traced in the corrupted adder.
    /// </summary>
    private static void AddRobPaladinBodyPaladinClaySkinSkin()
    {
		if (!Chainloader.PluginInfos.ContainsKey("com.rob.Paladin")) return;
	
        string bodyName = "RobPaladinBody";
        string skinName = "PaladinClaySkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();

            CharacterModel characterModel = model.GetComponent<CharacterModel>();
            Renderer[] renderers = characterModel.baseRendererInfos.Select(info => info.renderer).ToArray();
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\PaladinClaySkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_PALADINCLAYSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[3]
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\ClayPaladinRoblox.mesh"),
                        renderer = renderers[1]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Turret skin for the static turret body, built on its first skin and changing renderers[0].
    /// Its skinName is the exact string the Engineer default adder searches for, so the two must
    /// stay equal.
    /// </summary>
    private static void AddEngiTurretBodyEngiDefStaticTurretSkin()
    {
        string bodyName = "EngiTurretBody";
        string skinName = "EngiDefStaticTurret";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\EngiDefStaticTurretIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_ENGIDEFSTATICTURRET_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // Both static turret skins load this same mesh; they differ in base skin,
                        // icon and token.
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\EngiStatMesh.mesh"),
                        renderer = renderers[0]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// Mobile counterpart on the walker turret body. The Engineer default adder finds it by this
    /// skinName.
    /// </summary>
    private static void AddEngiWalkerTurretBodyEngiDefMobileTurretSkin()
    {
        string bodyName = "EngiWalkerTurretBody";
        string skinName = "EngiDefMobileTurret";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\EngiDefMobileTurretIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_ENGIDEFMOBILETURRET_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // Both mobile turret skins likewise share one mesh and only vary by base
                        // skin, icon and token.
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\EngiMobMesh.mesh"),
                        renderer = renderers[0]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// Built on the static turret body's second skin. By the time this runs, one skin has been
    /// appended to that body, but skins[1] is still the original second skin because the addition
    /// went to the end.
    /// </summary>
    private static void AddEngiTurretBodyEngiMilStaticTurretSkin()
    {
        string bodyName = "EngiTurretBody";
        string skinName = "EngiMilStaticTurret";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\EngiMilStaticTurretIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_ENGIMILSTATICTURRET_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[1],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\EngiStatMesh.mesh"),
                        renderer = renderers[0]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// Built on the walker turret body's second skin. The Engineer military adder finds it by this
    /// skinName.
    /// </summary>
    private static void AddEngiWalkerTurretBodyEngiMilMobileTurretSkin()
    {
        string bodyName = "EngiWalkerTurretBody";
        string skinName = "EngiMilMobileTurret";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\EngiMilMobileTurretIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_ENGIMILMOBILETURRET_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[1],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\EngiMobMesh.mesh"),
                        renderer = renderers[0]
                    }
                },
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(),
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// The Engineer default skin adds minion skin replacements as well as its mesh. Each entry
    /// pairs a turret body prefab with one of the turret skins added earlier, found in the catalog
    /// by name; this is why the turret adders have to run first.
    /// </summary>
    private static void AddEngiBodyEngiDefaultSkinSkin()
    {
        string bodyName = "EngiBody";
        string skinName = "EngiDefaultSkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            // The renderer used below is the fifth in hierarchy order, counting inactive
            // renderers.
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\EngiDefaultSkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_ENGIDEFAULTSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\EngiDefaultRoblox.mesh"),
                        renderer = renderers[4]
                    }
                },
                MinionSkinReplacements = new[]
                {
                    new SkinDef.MinionSkinReplacement
                    {
                        // GetBodySkins reads the catalog slot that the turret adders replaced, so
                        // the appended turret skins are visible here. First throws
                        // InvalidOperationException when no skin has the requested name, and the
                        // catch below then skips the whole Engineer skin.
                        minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),
                        minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiTurretBody")).First(s => s.name == "EngiDefStaticTurret")
                    },
                    new SkinDef.MinionSkinReplacement
                    {
                        minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"),
                        minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiWalkerTurretBody")).First(s => s.name == "EngiDefMobileTurret")
                    }
                },
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// Same shape as the Engineer default skin, but built on skins[1] and pointing at the second
    /// set of turret skins. The military Engineer skin thus maps both turret bodies to the EngiMil
    /// turret skins.
    /// </summary>
    private static void AddEngiBodyEngiMilitarySkinSkin()
    {
        string bodyName = "EngiBody";
        string skinName = "EngiMilitarySkin";
        
        try
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            GameObject model = modelLocator.modelTransform.gameObject;
            ModelSkinController modelSkinController = model.GetComponent<ModelSkinController>();
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\RobloxSkinPack\Icons\EngiMilitarySkinIcon.png"),
                Name = skinName,
                NameToken = "GARSALIX_SKIN_ENGIMILITARYSKIN_NAME",
                RootObject = model,
                BaseSkins = new SkinDef[]
                {
                    modelSkinController.skins[1],
                },
                UnlockableName = "",
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\RobloxSkinPack\Meshes\EngiMilitaryRoblox.mesh"),
                        renderer = renderers[4]
                    }
                },
                MinionSkinReplacements = new[]
                {
                    new SkinDef.MinionSkinReplacement
                    {
                        // The turret lookups are by name, not by index, so they do not depend on
                        // how many skins the turret bodies held before the additions.
                        minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiTurretBody"),
                        minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiTurretBody")).First(s => s.name == "EngiMilStaticTurret")
                    },
                    new SkinDef.MinionSkinReplacement
                    {
                        minionBodyPrefab = BodyCatalog.FindBodyPrefab("EngiWalkerTurretBody"),
                        minionSkin = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EngiWalkerTurretBody")).First(s => s.name == "EngiMilMobileTurret")
                    }
                },
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>()
            };
            
            Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
            modelSkinController.skins[modelSkinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            SkinDef[][] skins = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            // After this write, both Engineer skins are visible through the catalog, in the order
            // the two Engineer adders ran.
            skins[BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
        }
        catch (Exception e)
        {
            // A failure here, including a turret skin that could not be found, leaves the Engineer
            // body without this skin, while skins appended earlier stay in place.
            Debug.LogWarning("Failed to add " + "\"" + skinName + "\"" + " skin to " + "\"" + bodyName + "\"");
            Debug.LogError(e);
        }
    }
}
}
