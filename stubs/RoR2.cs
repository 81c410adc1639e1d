// Stand-in for Risk of Rain 2: the body catalog, the language and the skin types, only what FemPaladin and the example call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// The game's BodyIndex has a None member for -1; here it has no members, and a body that is
    /// not found gives (BodyIndex)-1.
    /// </summary>
    public enum BodyIndex { }

    public class ResourceAvailability
    {
        private bool available;
        private Action onAvailable;

        public void CallWhenAvailable(Action callback)
        {
            if (available) callback();
            else onAvailable += callback;
        }

        public void MakeAvailable()
        {
            available = true;
            onAvailable?.Invoke();
        }
    }

    public static class BodyCatalog
    {
        public static ResourceAvailability availability = new ResourceAvailability();
        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();
        private static SkinDef[][] skins;

        public static void SetBodyPrefabs(GameObject[] prefabs)
        {
            bodyPrefabs = prefabs;
            skins = Array.ConvertAll(prefabs, p => p.GetComponent<ModelLocator>().modelTransform.gameObject.GetComponent<ModelSkinController>().skins);
            availability.MakeAvailable();
        }

        public static SkinDef[] GetBodySkins(BodyIndex bodyIndex) => skins[(int)bodyIndex];

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);

        public static GameObject FindBodyPrefab(string bodyName) => Array.Find(bodyPrefabs, p => p.name == bodyName);
    }

    public class Language
    {
        public string name;
        private Dictionary<string, string> stringsByToken = new Dictionary<string, string>();

        public Language(string name) => this.name = name;

        /// <summary>
        /// Loading only empties the table here, while the game reads its language files, so only
        /// strings set by token afterwards are found.
        /// </summary>
        public void LoadStrings() => stringsByToken.Clear();

        public void SetStringByToken(string token, string value) => stringsByToken[token] = value;

        public string GetString(string token) => stringsByToken.GetValueOrDefault(token, token);
    }

    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public MeshReplacement[] meshReplacements;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        // The game bakes the skin here; Main hooks it to do nothing while it builds its own.
        private void Awake() { }

        public struct GameObjectActivation { }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement { }

        public struct ProjectileGhostReplacement { }
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo { }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class UnlockableDef : ScriptableObject { }
}
