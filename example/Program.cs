// The host's part: loads the plug-ins as BepInEx would, readies the body catalog and the language, and prints the Paladin's skins.
using BepInEx;
using RoR2;
using UnityEngine;

Paths.ConfigPath = Directory.CreateDirectory(Path.Combine(args[0], "BepInEx", "config")).FullName;
var manager = new GameObject("BepInEx_Manager");
manager.AddComponent<PaladinMod.PaladinPlugin>();
manager.AddComponent<FemPaladin.Main>();
// Set in PaladinPlugin's Awake, which AddComponent has already run.
var paladin = PaladinMod.PaladinPlugin.characterPrefab;
// Registering the prefabs makes the catalog available, which runs any callbacks queued by
// plug-ins.
BodyCatalog.SetBodyPrefabs(new[] { paladin });
var language = new Language("en");
language.LoadStrings();
foreach (var skin in BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(paladin)))
{
    Console.WriteLine(language.GetString(skin.nameToken));
    foreach (var replacement in skin.meshReplacements ?? [])
        Console.WriteLine($"  {replacement.renderer.name}: {replacement.mesh.name}");
}
