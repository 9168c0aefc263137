// Stand-in for the game's own assembly (RoR2, not rebuilt): skins, the components of a body's model,
// the body catalog, the language table, and the game's body prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public class SkinDef : UnityEngine.Object
    {
        public SkinDef[] baseSkins;
        public Sprite icon;
        public string nameToken;
        public string unlockableName;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public GameObjectActivation[] gameObjectActivations;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement
        {
            public GameObject minionBodyPrefab;
            public SkinDef minionSkin;
        }

        public struct ProjectileGhostReplacement
        {
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour
    {
        public RendererInfo[] baseRendererInfos;

        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();
        // The skins of each body, by body index. Mods read and write this field by reflection.
        private static SkinDef[][] skins = Array.Empty<SkinDef[]>();

        /// <summary>The body prefab of that name, or null.</summary>
        public static GameObject FindBodyPrefab(string bodyName)
        {
            int bodyIndex = FindBodyIndex(bodyName);
            return bodyIndex < 0 ? null : bodyPrefabs[bodyIndex];
        }

        /// <summary>The index of the body prefab, or -1.</summary>
        public static int FindBodyIndex(GameObject bodyPrefab)
        {
            return Array.IndexOf(bodyPrefabs, bodyPrefab);
        }

        /// <summary>The index of the body of that name, or -1.</summary>
        public static int FindBodyIndex(string bodyName)
        {
            return Array.FindIndex(bodyPrefabs, prefab => prefab.name == bodyName);
        }

        public static SkinDef[] GetBodySkins(int bodyIndex)
        {
            return skins[bodyIndex];
        }

        /// <summary>
        /// Builds the catalog from the game's body prefabs, each body's skins starting as its
        /// model's ModelSkinController.skins, through the hooks on On.RoR2.BodyCatalog.Init.
        /// </summary>
        public static void Init(IEnumerable<GameObject> gameBodyPrefabs)
        {
            global::On.RoR2.BodyCatalog.Run(() =>
            {
                bodyPrefabs = gameBodyPrefabs.ToArray();
                skins = bodyPrefabs.Select(prefab => prefab.GetComponent<ModelLocator>().modelTransform.gameObject.GetComponent<ModelSkinController>().skins).ToArray();
            });
        }
    }

    /// <summary>The display texts of tokens, per language.</summary>
    public static class Language
    {
        // Texts by language, then by token; "" is the default language.
        private static readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The text of the token in that language (null: the default one), or the token itself when it has none there.</summary>
        public static string GetString(string token, string language = null)
        {
            return texts.TryGetValue(language ?? "", out var byToken) && byToken.TryGetValue(token, out string text) ? text : token;
        }

        internal static void SetString(string token, string text, string language)
        {
            if (!texts.TryGetValue(language ?? "", out var byToken))
            {
                texts[language ?? ""] = byToken = new Dictionary<string, string>();
            }
            byToken[token] = text;
        }
    }

    /// <summary>The game's body prefabs, as the game ships them.</summary>
    public static class BodyPrefabs
    {
        /// <summary>The game's own survivor and turret bodies.</summary>
        public static List<GameObject> Vanilla()
        {
            return new List<GameObject>
            {
                Create("CommandoBody", 2, 3),
                Create("HuntressBody", 2, 11),
                Create("MageBody", 2, 8),
                Create("EngiBody", 2, 5),
                Create("EngiTurretBody", 2, 1),
                Create("EngiWalkerTurretBody", 2, 1)
            };
        }

        /// <summary>
        /// A body prefab with a ModelLocator whose model holds the body's own skins on a
        /// ModelSkinController, and child renderers that its CharacterModel lists in the same order.
        /// </summary>
        public static GameObject Create(string bodyName, int skinCount, int rendererCount)
        {
            var prefab = new GameObject(bodyName);
            var model = new GameObject(bodyName + "Model");
            model.transform.SetParent(prefab.transform);
            prefab.AddComponent<ModelLocator>().modelTransform = model.transform;
            model.AddComponent<ModelSkinController>().skins = Enumerable.Range(0, skinCount)
                .Select(i => new SkinDef { name = bodyName + " skin " + i }).ToArray();
            var renderers = new Renderer[rendererCount];
            for (int i = 0; i < rendererCount; i++)
            {
                var part = new GameObject("renderer " + i);
                part.transform.SetParent(model.transform);
                renderers[i] = part.AddComponent<Renderer>();
            }
            model.AddComponent<CharacterModel>().baseRendererInfos = renderers
                .Select(renderer => new CharacterModel.RendererInfo { renderer = renderer }).ToArray();
            return prefab;
        }
    }
}
