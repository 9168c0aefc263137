// Stand-in for R2API, the modding library (not served by a registry): a small working replacement
// with the members the plug-in calls. Display names go to the game's language table, skins are
// built from their description, and fields are read by reflection.
using System;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace R2API
{
    public static class LanguageAPI
    {
        /// <summary>Registers the text of a token for the default language.</summary>
        public static void Add(string key, string value)
        {
            Language.SetString(key, value, null);
        }

        /// <summary>Registers the text of a token for one language.</summary>
        public static void Add(string key, string value, string language)
        {
            Language.SetString(key, value, language);
        }
    }

    public static class LoadoutAPI
    {
        /// <summary>What a new skin is made of.</summary>
        public struct SkinDefInfo
        {
            public SkinDef[] BaseSkins;
            public Sprite Icon;
            public string NameToken;
            public string UnlockableName;
            public GameObject RootObject;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements;
            public SkinDef.GameObjectActivation[] GameObjectActivations;
            public SkinDef.ProjectileGhostReplacement[] ProjectileGhostReplacements;
            public SkinDef.MinionSkinReplacement[] MinionSkinReplacements;
            public string Name;
        }

        /// <summary>Builds a skin carrying every part of the description; its name is Name.</summary>
        public static SkinDef CreateNewSkinDef(SkinDefInfo skin)
        {
            return new SkinDef
            {
                name = skin.Name,
                baseSkins = skin.BaseSkins,
                icon = skin.Icon,
                nameToken = skin.NameToken,
                unlockableName = skin.UnlockableName,
                rootObject = skin.RootObject,
                rendererInfos = skin.RendererInfos,
                meshReplacements = skin.MeshReplacements,
                gameObjectActivations = skin.GameObjectActivations,
                projectileGhostReplacements = skin.ProjectileGhostReplacements,
                minionSkinReplacements = skin.MinionSkinReplacements
            };
        }
    }
}

namespace R2API.Utils
{
    public static class Reflection
    {
        /// <summary>Reads a static field by name, whatever its visibility; throws when there is none.</summary>
        public static T GetFieldValue<T>(Type staticType, string fieldName)
        {
            FieldInfo field = staticType.GetField(fieldName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new MissingFieldException(staticType.FullName, fieldName);
            return (T)field.GetValue(null);
        }
    }

    public enum CompatibilityLevel
    {
        NoNeedForSync
    }

    public enum VersionStrictness
    {
        EveryoneNeedSameModVersion
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        public R2APISubmoduleDependency(params string[] submoduleName)
        {
        }
    }
}
