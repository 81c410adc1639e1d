/*
 * Adds two extra female skins to the Paladin character from the PaladinMod plugin. Awake loads an
 * embedded asset bundle and a sword setting, hooks language loading to name the two skin tokens,
 * and waits for the body catalog. Once the catalog is ready, SkinDef.Awake is stubbed out while
 * AddSkin and AddMonsoonSkin each build a SkinDef, append it to the model's skin controller, and
 * copy the grown array into the catalog's private skin table by reflection. Both skin methods read
 * the shared assetBundle field, so it must be loaded before the catalog callback runs.
 */
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BepInEx;
using System.Runtime.CompilerServices;
using System.Reflection;
using BepInEx.Configuration;
using MonoMod.RuntimeDetour;


namespace FemPaladin
{
    /// <summary>
    /// A hard dependency means this plugin only loads when the Paladin plugin is present, and it
    /// loads after it, so PaladinPlugin.characterPrefab can be read in AddSkin.
    /// </summary>
    [BepInDependency("com.rob.Paladin", BepInDependency.DependencyFlags.HardDependency)]

    [BepInPlugin("com.Torlaza.FemPaladin", "Fem Paladin Skin ", "1.3.0")]
    public class Main : BaseUnityPlugin
    {
        private string manifestResourceStreamPath = "FemPaladin.fempaladinmesh";
        /// <summary>
        /// Catalog name that AddMonsoonSkin uses to find the prefab, while AddSkin reads the prefab
        /// straight from the Paladin plugin.
        /// </summary>
        private string bodyString = "RobPaladinBody";

        private string skin1Path = "Assets/Resources/PaladinCustom/P2/FemPaladinMesh.mesh";

        private string skin2Path = "Assets/Resources/PaladinCustom/P2/FemPaladinMesh.mesh";

        /// <summary>
        /// SkinDef.nameToken values, which LanguageLoadStrings maps to skin1Name and skin2Name.
        /// </summary>
        private string skin1Token = "PALADINFEMALE_SKIN";

        private string skin2Token = "PALADINFEMALEMONSOON_SKIN";

        private string skin1Name = "Default (female)";

        private string skin2Name = "monsoon (female)";

        private string swatch1Path = "Assets/Resources/PaladinCustom/Swatches/texMainSkin.asset";

        private string swatch2Path = "Assets/Resources/PaladinCustom/Swatches/texSkinSwatches_0.asset";

        /// <summary>
        /// Index into the model's renderers, inactive ones included, naming the renderer the
        /// monsoon mesh replaces. An index past the end throws inside AddMonsoonSkin's try block.
        /// </summary>
        private int rendererInt = 3;
        private AssetBundle assetBundle;

        public ConfigFile SwordConfig;

        /// <summary>
        /// Static, so AddSkin can read it. The default of false replaces the sword mesh as well as
        /// the body.
        /// </summary>
        public static ConfigEntry<bool> useDefaultSword;

        private void Awake()
        {
            // The second argument saves on creation, so a missing file is written out with the
            // default values.
            SwordConfig = new ConfigFile(BepInEx.Paths.ConfigPath + @"\FemPaladin.cfg", true);
            useDefaultSword = SwordConfig.Bind<bool>(new ConfigDefinition("settings", "Use Default Sword"), false, new ConfigDescription("Use default paladin sword instead of claymore"));
            var assembly = Assembly.GetExecutingAssembly();
            using (var assetStream = assembly.GetManifestResourceStream(manifestResourceStreamPath))
            {
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // Skin creation waits until the body catalog is available, because both skin methods
            // read body indices and the catalog's skin table.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            // Passing this as the hook target lets the instance method LanguageLoadStrings use the
            // plugin's fields. MonoMod hands it the original method as its first parameter.
            var hook = new Hook(typeof(Language).GetMethod(nameof(Language.LoadStrings)), this.GetType().GetMethod(nameof(LanguageLoadStrings), (BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)), this);
            hook.Apply();
        }

        private void LanguageLoadStrings(Action<RoR2.Language> orig, RoR2.Language self)
        {
            // The original load runs first, so the two tokens are set on top of whatever it
            // loaded.
            orig.Invoke(self);
            self.SetStringByToken(skin1Token, skin1Name);
            self.SetStringByToken(skin2Token, skin2Name);
        }

        private void BodyCatalogInit()
        {
            // While this hook is applied, ScriptableObject.CreateInstance<SkinDef> runs the empty
            // Nothing method instead of the game's Awake, before any fields are filled in.
            var hook = new Hook(typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance), this.GetType().GetMethod(nameof(Nothing), (BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)), this);
            hook.Apply();
            AddSkin();
            AddMonsoonSkin();
            // Undo restores the real Awake for every SkinDef created later. It must stay after
            // both Add calls.
            hook.Undo();

        }

        /// <summary>
        /// Never calls orig, so the original Awake body is skipped entirely while the hook is
        /// applied.
        /// </summary>
        private void Nothing(Action<RoR2.SkinDef> orig, RoR2.SkinDef self)
        {

        }

        void AddSkin()
        {
            try
            {
                var charPrefab = PaladinMod.PaladinPlugin.characterPrefab;
                var modelLocator = charPrefab.GetComponent<ModelLocator>();

                var model = modelLocator.modelTransform.gameObject;

                var modelSkinController = model.GetComponent<ModelSkinController>();

                var renderers = model.GetComponentsInChildren<Renderer>();

                var skindef = ScriptableObject.CreateInstance<SkinDef>();

                skindef.icon = assetBundle.LoadAsset<Sprite>(swatch1Path);
                skindef.name = skin1Name;
                skindef.nameToken = skin1Token;
                skindef.rootObject = model;
                // Builds on the controller's first skin, so the controller needs at least one skin
                // or this throws.
                skindef.baseSkins = new SkinDef[] { modelSkinController.skins[0] };
                skindef.unlockableDef = null;
                skindef.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                // Left empty so the renderer setup comes from the base skin, and this skin only
                // swaps meshes.
                skindef.rendererInfos = new CharacterModel.RendererInfo[0];


                // Both stay 0 when no renderer matches, which sends that mesh replacement to the
                // first renderer.
                int bodyInt = 0;
                int swordInt = 0;
                foreach (var renderer in renderers)
                {
                    UnityEngine.Debug.Log($"fem paladin has found Paladin renderer: {renderer.name}");
                    if (renderer.name == "meshPaladin")
                    {
                        
                        // The index is taken in the same array used below, e.g. meshPaladin as the
                        // third renderer gives bodyInt 2.
                        bodyInt = Array.IndexOf(renderers, renderer);
                        Debug.Log($"meshPaladin has index {bodyInt}, bodyInt set.");
                        continue;
                    }
                    if (renderer.name == "meshSword")
                    {
                        
                        swordInt = Array.IndexOf(renderers, renderer);
                        Debug.Log($"meshSword has index {swordInt}, swordInt set.");
                        continue;
                    }
                }


                // With the setting off, the body and the sword are both replaced. With it on, only
                // the body mesh changes and the original sword stays.
                if (!useDefaultSword.Value)
                {
                    skindef.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>(skin1Path),
                            renderer = renderers[bodyInt],
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets/Resources/PaladinCustom/P2/meshSword.mesh"),
                            renderer = renderers[swordInt]
                        }
                    };
                }
                else
                {
                    skindef.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>(skin1Path),
                            renderer = renderers[bodyInt],
                        }
                    };
                }

                skindef.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                skindef.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();

                // Resize builds a longer array and writes it back into the controller's field
                // through ref. For example, 4 skins become 5, and the new skin goes at index 4.
                Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
                modelSkinController.skins[modelSkinController.skins.Length - 1] = skindef;

                // A private static jagged array indexed by body index, holding the skin list the
                // catalog hands out for each body.
                var skins = (typeof(BodyCatalog).GetField("skins", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)) as SkinDef[][];

                // Points this body's entry at the controller's new array, so catalog lookups
                // include the added skin.
                skins[(int)BodyCatalog.FindBodyIndex(charPrefab)] = modelSkinController.skins;

                // Writes back the same array reference that was already changed in place on the
                // line above.
                typeof(BodyCatalog).GetField("skins", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, skins);

                Debug.Log("ADDED FEM PALADIN SUCCESSFULLY");

            }
            catch (Exception e)
            {

                Debug.Log("FAILED TO ADD FEM PALADIN");
            }
        }
        void AddMonsoonSkin()
        {
            try
            {
                // Looks the prefab up by name in the catalog, which is already available because
                // this runs from the catalog callback.
                var charPrefab = BodyCatalog.FindBodyPrefab(bodyString);
                var modelLocator = charPrefab.GetComponent<ModelLocator>();

                var model = modelLocator.modelTransform.gameObject;

                var modelSkinController = model.GetComponent<ModelSkinController>();

                // Passing true includes inactive renderers, so rendererInt indexes a list that can
                // differ from the one AddSkin searches.
                var renderers = model.GetComponentsInChildren<Renderer>(true);

                var skindef = ScriptableObject.CreateInstance<SkinDef>();

                skindef.icon = assetBundle.LoadAsset<Sprite>(swatch2Path);
                skindef.name = skin2Name;
                skindef.nameToken = skin2Token;
                skindef.rootObject = model;
                // Builds on the second skin. Index 1 is not moved by AddSkin's append as long as
                // the controller started with at least two skins.
                skindef.baseSkins = new SkinDef[] { modelSkinController.skins[1] };
                skindef.unlockableDef = null;
                skindef.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>();
                skindef.rendererInfos = new CharacterModel.RendererInfo[0];


                skindef.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(skin2Path),
                        renderer = renderers[rendererInt],
                    }
                };

                skindef.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();
                skindef.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>();

                // Appended after AddSkin's skin, so the female default skin comes before the
                // monsoon one in the list.
                Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
                modelSkinController.skins[modelSkinController.skins.Length - 1] = skindef;

                var skins = (typeof(BodyCatalog).GetField("skins", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)) as SkinDef[][];

                skins[(int)BodyCatalog.FindBodyIndex(charPrefab)] = modelSkinController.skins;

                typeof(BodyCatalog).GetField("skins", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, skins);

            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Logs every renderer name under the Paladin prefab, then the bone names of each skinned
        /// mesh renderer. These are the names and order that the renderer matching and rendererInt
        /// depend on.
        /// </summary>
        void Analyze(string bodyName)
        {
            var charPrefab = PaladinMod.PaladinPlugin.characterPrefab;
            Debug.Log($"characterBodyPrefab name: {charPrefab.name}");
            var componentsInChildren = charPrefab.GetComponentsInChildren<Renderer>();
            foreach (var component in componentsInChildren)
            {
                Debug.Log($"componentsInChildren member name: {component.name}");
            }
            var skinnedMeshRenderers = charPrefab.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var skinnedMeshRenderer in skinnedMeshRenderers)
            {
                var boneNames = new List<string>();
                foreach (var bone in skinnedMeshRenderer.bones)
                {
                    boneNames.Add(bone.name);
                }
                // Joining with "', '" and wrapping the result in [' and '] prints bones "a" and
                // "b" as ['a', 'b'].
                var result = string.Join("', '", boneNames);
                Debug.Log($"SkinnedMeshRenderer {skinnedMeshRenderer.name} has bones : ['{result}']");
            }
        }
    }
}
