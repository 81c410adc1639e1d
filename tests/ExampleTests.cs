/*
 * Runs the example as its own dotnet process on a new temporary game folder, then checks the skin
 * lines it prints and the config file it leaves there. Run fails the test on a non-zero exit code
 * and turns every line ending into \n, so the expected strings can be written with \n alone.
 */
using System.Diagnostics;
using Xunit;

public class ExampleTests
{
    private static string Run(string game)
    {
        var example = Process.Start(new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "example.dll"), game]) { RedirectStandardOutput = true });
        var output = example.StandardOutput.ReadToEnd();
        example.WaitForExit();
        Assert.Equal(0, example.ExitCode);
        return output.ReplaceLineEndings("\n");
    }

    private static string ConfigFile(string game) => Path.Combine(game, "BepInEx", @"config\FemPaladin.cfg");

    [Fact]
    public void FreshGameGetsFemaleSkinsWithClaymoreAndWritesConfig()
    {
        var game = Directory.CreateTempSubdirectory().FullName;
        var output = Run(game);
        Assert.EndsWith("Default (female)\n  meshPaladin: FemPaladinMesh\n  meshSword: meshSword\nmonsoon (female)\n  meshPaladin: FemPaladinMesh\n", output);
        Assert.Contains("Use Default Sword = False", File.ReadAllText(ConfigFile(game)));
    }

    [Fact]
    public void DefaultSwordSettingKeepsSword()
    {
        var game = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(game, "BepInEx"));
        // The lowercase true is still read, because the config reader parses bool values without
        // regard to case.
        File.WriteAllText(ConfigFile(game), "[settings]\nUse Default Sword = true\n");
        var output = Run(game);
        Assert.Contains("Default (female)\n  meshPaladin: FemPaladinMesh\n", output);
        Assert.DoesNotContain("meshSword: meshSword", output);
    }
}
