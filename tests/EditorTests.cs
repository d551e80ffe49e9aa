/*
 * Each test runs the built example as a child process, types lines into its standard input and
 * checks the change lines it prints. All runs share one temporary folder set as HOME. That folder
 * holds a 30x20 PNG to pick and a Downloads folder where download tests look for the saved file.
 * Printed only checks that each expected line appears somewhere, while some tests check order or
 * absence directly.
 */
using System.Diagnostics;
using BigGustave;
using Xunit;

// Each test types lines into the start, as a user does, and reads what it prints.
public class EditorTests
{
    /// <summary>
    /// Because this is static, every test in the run shares this folder and the picture in it.
    /// </summary>
    private static readonly string Home = Directory.CreateTempSubdirectory().FullName;
    private static readonly string Picture = Path.Combine(Home, "pic.png");

    static EditorTests()
    {
        Directory.CreateDirectory(Path.Combine(Home, "Downloads"));
        File.WriteAllBytes(Picture, PngBuilder.Create(30, 20, false).Save());
    }

    private static string[] Run(params string[] lines)
    {
        var start = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "example.dll")])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        start.Environment["HOME"] = Home;
        using var process = Process.Start(start);
        // All lines go in at once, and closing the input makes ReadLine return null, which ends
        // the program's loop so it exits.
        process.StandardInput.Write(string.Join("\n", lines) + "\n");
        process.StandardInput.Close();
        // Output is read to the end before waiting, so a full pipe cannot stall the child.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // The trailing newline leaves an empty last entry, so output[^2] is the last line printed.
        return output.Split('\n');
    }

    private static void Printed(string[] output, params string[] lines)
    {
        foreach (var line in lines)
        {
            // Whole lines are compared exactly, not substrings.
            Assert.Contains(line, output);
        }
    }

    private static Png Downloaded(string button, string file)
    {
        var path = Path.Combine(Home, "Downloads", file);
        // Deleting first makes sure the file read back was written by this run.
        File.Delete(path);
        Run(button);
        return Png.Open(File.ReadAllBytes(path));
    }

    [Fact]
    public void NameAndTitleFollowTheFields()
    {
        // Name with no argument sets the field to empty, and the card then falls back to "???".
        Printed(Run("Name Makoto", "Title Lucky Student", "Name"),
            "Card.Name: Makoto", "Card.Title: Lucky Student", "Card.Name: ???");
    }

    [Fact]
    public void TagsShowTheirIconsAndSeparatorsAndStopAtSeven()
    {
        var output = Run("Draw true", "Information true", "Killing true", "Link true", "Monocoin true",
            "Support true", "Suppression true", "Turncoat true");

        Printed(output, "Card.InformationIcon: display=None", "Card.InformationIcon: ", "Card.TagText: Draw / Information\\nKilling");
        // Seven tags fill the text; the eighth changes nothing, so the TagText line stays the last
        // one printed.
        Assert.Equal("Card.TagText: Draw / Information\\nKilling / Link\\nMonocoin / Support\\nSuppression", output[^2]);
        Assert.DoesNotContain("Turncoat: True", output);
    }

    [Fact]
    public void CharacterSizeFollowsTheRanges()
    {
        // Each slider's range gives the size, 110 - 10 = 100 and 220 - 20 = 200, and its lower end
        // gives the offset.
        Printed(Run("WidthSlider 10 110", "HeightSlider 20 220"), "Card.Character: width=100 height=200 left=10 bottom=20");
    }

    [Fact]
    public void CharacterImageIsPickedOrNothingIsSelected()
    {
        // The second pick reads an empty line, which counts as no file: an error is logged and the
        // background is cleared.
        Printed(Run("ImgPick", Picture, "ImgPick", ""),
            "Card.Character: backgroundImage=sprite 30x20", "Error: File browser error: No file selected", "Card.Character: ");
    }

    [Fact]
    public void CardIsDownloadedAsPng()
    {
        var png = Downloaded("DownloadCard", "card.png");
        Assert.Equal((600, 840), (png.Width, png.Height));
    }

    [Fact]
    public void AbilityCountShowsBoxesAndMovesData()
    {
        // With two boxes, Data sits at bottom -101 and the third box hides. With one box it sits
        // at -205, and with three both settings clear.
        Printed(Run("AbilityCount 2", "AbilityCount 1", "AbilityCount 3"),
            "Card.Data: bottom=-101", "TertiaryBox: display=None", "Card.Data: bottom=-205",
            "Secondary: True display=None", "Card.Data: ", "Secondary: False", "SecondaryBox: ");
    }

    [Fact]
    public void AbilityNamesAndActiveTextFollowTheFields()
    {
        Printed(Run("PrimaryName Hope Shot", "PrimaryActive true", "PrimaryActive false", "PrimaryName"),
            "Card.PrimaryAbility: Hope Shot", "PrimaryHeader: <u><b>Hope Shot</b></u>", "Card.PrimaryActiveText: Primary Active",
            "Card.PrimaryActiveText: Primary Passive", "Card.PrimaryAbility: ???");
    }

    [Fact]
    public void AbilityTextAndNotesAreColouredAndEmptyNotesReadNone()
    {
        // The details start with the ability name, which reads "???" while it is empty.
        Printed(Run("PrimaryDetails Gain a Monocoin", "PrimaryNotes Ask the GM", "PrimaryNotes"),
            "AB_FULL: ???\\nGain a <color=#CD7F32>Monocoin</color>",
            "NOTES_FULL: <u><b>Primary Notes:</b></u>\\nAsk the <color=#FFD700>GM</color>",
            "NOTES_FULL: <u><b>Primary Notes:</b></u>\\nNone");
    }

    [Fact]
    public void AbilitiesAndNotesAreCopied()
    {
        Printed(Run("PrimaryDetails Hope", "PrimaryNotes PM", "AB_Copy", "Note_Copy"), "Clipboard: ???\\n<color=#00FFFF>Hope</color>",
            "Clipboard: <u><b>Primary Notes:</b></u>\\n<color=#800080>PM</color>");
    }

    [Fact]
    public void CategorySetsIconSizeAndAbilityTint()
    {
        Printed(Run("Categories Despair"),
            "Card.Icon: width=72 height=72", "Card.Data: unityBackgroundImageTintColor=RGBA(1.000, 0.000, 0.000, 1.000)");
    }

    [Fact]
    public void ColoursGoToTextOrBackgroundAndModesKeepTheirValues()
    {
        // Red 100 tints text by 100/255 = 0.392. In background mode the sliders show that mode's
        // own values, and switching back shows the text mode's Red 100 and Green 255 again.
        Printed(Run("Red 100", "ColorToggle 1", "Green 0", "ColorToggle 0"),
            "Card.Name: ??? color=RGBA(0.392, 1.000, 1.000, 1.000)", "Card.Title: ??? color=RGBA(0.392, 1.000, 1.000, 1.000)",
            "Red: 255", "Card.Name_Holder: unityBackgroundImageTintColor=RGBA(1.000, 0.000, 1.000, 0.800)", "Red: 100", "Green: 255");
    }

    [Fact]
    public void CounterIsPlacedAtWholeNumbers()
    {
        // Position 10.7 and -20.2 end as 10 and -20, with the fractions dropped.
        Printed(Run("Counter_control 10.7 -20.2 64 48"), "Counter image: no sprite, position (10.00, -20.00), size (64.00, 48.00)");
    }

    [Fact]
    public void CounterImageIsLoadedOrTheErrorLogged()
    {
        var missing = Path.Combine(Home, "missing.png");
        // The missing file's exception message is what gets printed.
        Printed(Run("Counter_pick", Picture, "Counter_pick", missing),
            "Counter image: sprite 30x20, position (0.00, 0.00), size (0.00, 0.00)", $"Could not find file '{missing}'.");
    }

    [Fact]
    public void CounterIsDownloadedAsPng()
    {
        var png = Downloaded("Counter_download", "counter.png");
        Assert.Equal((256, 256), (png.Width, png.Height));
    }

    [Fact]
    public void KeywordsGetTheirColours()
    {
        // Monocoinage and GMs stay plain, so a keyword inside a longer word is not coloured.
        Printed(Run("TextChanger.InputText GM Free Action PM Despair Blackened, Turncoat Blackened, Turncoat Hope Founder Talk/Trade Monocoin Monocoins Monocoinage GMs"),
            "<color=#FFD700>GM</color> <color=#FFD700>Free Action</color> <color=#800080>PM</color> <color=#FF0000>Despair</color> " +
            "<color=#FF0000>Blackened</color>, <color=#630000>Turncoat Blackened</color>, <color=#630000>Turncoat</color> " +
            "<color=#00FFFF>Hope</color> <color=#00FFFF>Founder</color> <color=#00FF00>Talk/Trade</color> " +
            "<color=#CD7F32>Monocoin</color> <color=#CD7F32>Monocoins</color> Monocoinage GMs");
    }

    [Fact]
    public void ActiveCodeShowsMarkupAndCopyTakesTheOutput()
    {
        // TMP_Text.set_text calls the property setter directly. With ActiveCode on, the Output
        // line shows the markup.
        Printed(Run("TMP_Text.set_text <color=#FF0000>Despair</color>", "TextChanger.ActiveCode true", "TextChanger.Copy"),
            "Output: Despair", "Output: <color=#FF0000>Despair</color>", "Clipboard: <color=#FF0000>Despair</color>");
    }

    [Fact]
    public void ErrorsAreLoggedAndInputGoesOn()
    {
        // Each failing line prints its exception, and the next line still runs.
        Printed(Run("Bogus 1", "Categories Nobody", "Name Makoto"), "ArgumentException: No element named Bogus",
            "NullReferenceException: Object reference not set to an instance of an object.", "Card.Name: Makoto");
    }
}
