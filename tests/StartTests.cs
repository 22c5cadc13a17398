/*
 * Runs the example as a separate dotnet process from a fresh temporary folder that holds a copy of
 * the build, an optional bundle and optional settings. Each run returns the process output
 * together with the settings file as it reads after the run.
 */
using System.Diagnostics;
using Xunit;

// The start run as a user runs it, in a folder of its own with the built files and its settings.
public class StartTests
{
    static (string output, string settings) Start(string bundle = null, string settings = null)
    {
        string dir = Directory.CreateTempSubdirectory().FullName, built = AppContext.BaseDirectory;
        // The stub's BaseUnityPlugin writes its settings to BepInEx/config/<GUID>.cfg under the
        // working directory, which is the file this path names.
        string settingsFile = Path.Combine(dir, "BepInEx", "config", "Brambleton.BOT.cfg");
        Directory.CreateDirectory(Path.Combine(dir, "Artwork"));
        Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
        // Only the top-level built files and the Artwork folder are copied. The copy does not
        // descend further.
        foreach (string file in Directory.GetFiles(built).Concat(Directory.GetFiles(Path.Combine(built, "Artwork"))))
            File.Copy(file, Path.Combine(dir, Path.GetRelativePath(built, file)));
        // The bundle is read as text, one model per line: its name followed by its children's
        // names.
        if (bundle != null)
            File.WriteAllText(Path.Combine(dir, "custom_totems"), bundle);
        if (settings != null)
            File.WriteAllText(settingsFile, settings);
        using Process start = Process.Start(new ProcessStartInfo("dotnet", "Example.dll") { WorkingDirectory = dir, RedirectStandardOutput = true });
        // The output is read to the end before WaitForExit, so a full pipe cannot block the child
        // process.
        string output = start.StandardOutput.ReadToEnd();
        start.WaitForExit();
        Assert.Equal(0, start.ExitCode);
        // The file is read back after the run, so it includes every default that Bind wrote for a
        // missing key.
        settings = File.ReadAllText(settingsFile);
        Directory.Delete(dir, true);
        return (output, settings);
    }

    [Fact]
    public void FirstStart_LoadsAndGivesTheCardsTheirTribes()
    {
        (string output, string settings) = Start();
        Assert.Contains("Loaded Bundle Of Totems!", output);
        Assert.Contains("Tribe rodent: icon 64x64", output);
        Assert.Contains("Add Tribes To Vanilla Cards = true", settings);
        Assert.Contains("Add Rodent Tribe To Squirrels = false", settings);
        // A card without tribes prints an empty join, and the newline pins that empty list to the
        // end of the line.
        foreach (string card in new[] { "Cat: feline", "Shark: aquatic", "SkeletonParrot: undead", "SquirrelBall: rodent", "Amalgam: feline, aquatic, undead", "Squirrel: \n", "AquaSquirrel: \n" })
            Assert.Contains("Card " + card, output);
    }

    [Fact]
    public void Settings_TakeTheVanillaTribesAwayAndGiveSquirrelsRodent()
    {
        string output = Start(settings: "[General]\nAdd Tribes To Vanilla Cards = false\nAdd Rodent Tribe To Squirrels = true\n").output;
        Assert.Contains("Card Squirrel: rodent\nCard AquaSquirrel: rodent\nCard Cat: \n", output);
        Assert.Contains("Card Amalgam: \n", output);
    }

    [Fact]
    public void MissingModelOrEyes_SkipTheTribeOrGlowOnTheModel()
    {
        // The bundle has no mouse model, so rodent is skipped. The cat model has no children, so
        // its top glows on the model itself.
        string output = Start(bundle: "cat\nfish FishEyes\nzombie FishEyes\n").output;
        Assert.Contains("Tribe undead", output);
        Assert.DoesNotContain("Tribe rodent", output);
        Assert.Contains("Top feline: CatTotem glows on cat\n", output);
        Assert.Contains("Top undead: ZombieTotem glows on FishEyes\n", output);
    }
}
