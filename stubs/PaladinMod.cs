// Stand-in for the Paladin mod (com.rob.Paladin): builds the Paladin body, its model, renderers and two skins.
using BepInEx;
using RoR2;
using UnityEngine;

namespace PaladinMod
{
    public class PaladinPlugin : BaseUnityPlugin
    {
        public static GameObject characterPrefab;

        private void Awake()
        {
            characterPrefab = new GameObject("RobPaladinBody");
            var model = new GameObject("mdlPaladin", characterPrefab);
            characterPrefab.AddComponent<ModelLocator>().modelTransform = model.transform;
            foreach (var mesh in new[] { "meshSword", "meshCape", "meshArms", "meshPaladin" })
                new GameObject(mesh, model).AddComponent<SkinnedMeshRenderer>();
            model.AddComponent<ModelSkinController>().skins = new[]
            {
                new SkinDef { name = "Default", nameToken = "PALADINBODY_DEFAULT_SKIN_NAME", rootObject = model },
                new SkinDef { name = "Mastery", nameToken = "PALADINBODY_MASTERY_SKIN_NAME", rootObject = model },
            };
        }
    }
}
