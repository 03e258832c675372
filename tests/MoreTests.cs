/*
 * Checks the 3D view, the cut dialog, the replacement preview, trapdoor placement, texture-archive
 * matching, match confidence and update checks. Desk tests count the boxes and colours the fly
 * view holds after dialogs and toggles change what it shows. Archive tests clear the static
 * HytaleAssets.Blocks first, so loads made by earlier tests are not reused. Update tests rely on
 * Ui's per-run XDG_CONFIG_HOME: one desk saves preferences, and a second desk started later in the
 * same run reads them. ReleaseCheck is called directly with hand-built manifests.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class ViewTests
{
    [Fact]
    public void TheThreeDViewShowsVisibleBlocksByTheirBoxesWithinTheSection()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            Ui.Click(desk, "3D view on or off");
            Assert.True(desk.fly.Visible);
            // 31 cubes, 3 fences of 5 boxes, door, trapdoor, stairs, torch and one plank; the barrier is hidden.
            Assert.Equal(51, desk.fly.Boxes.Length);
            desk.SetSection(new BuildSection { X1 = 5, Z1 = 4 });
            // 30 equals the 24 stone and 6 planks that the layer-progress test counts on layer 0.
            Assert.Equal(30, desk.fly.Boxes.Length);
        }
    }

    [Fact]
    public void TheCutKeepsOneSideOfTheChosenAxisAndKeepsTheCamera()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            Ui.Tool(desk, "View", "Cut view");
            // The cut view is found among the open forms, since Ui.Tool only clicks its button.
            var cut = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Cut view");
            var slider = Ui.Find<StudioSlider>(cut);
            Ui.Find<ComboBox>(cut).SelectedIndex = 2;
            // Choosing axis 2 and then 1 leaves the slider at 3.
            Ui.Find<ComboBox>(cut).SelectedIndex = 1;
            Assert.Equal(3, slider.Value);
            // The yaw is set just before the cut, so the check below shows that the cut does not
            // move the camera.
            desk.fly.Camera.Yaw = 10;
            slider.Value = 1;
            // The cut is applied after a delay, so the test waits until only 30 boxes remain.
            Ui.Until(() => desk.fly.Boxes.Length == 30);
            Assert.Equal(10, desk.fly.Camera.Yaw);
            cut.Controls.OfType<StudioToggle>().Last().Checked = true;
            cut.Close();
            // With the last toggle on, closing the dialog restores all 51 boxes.
            Assert.Equal(51, desk.fly.Boxes.Length);
        }
    }

    [Fact]
    public void TheReplacementPreviewListsReplacementsAndHighlightsTheirBlocks()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            desk.ConnectHytaleAssets(Ui.Data("Assets.zip"));
            Ui.Tool(desk, "View", "Replacement preview");
            var preview = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Replacement preview");
            // Each row pairs a source block's readable name with the chosen replacement's name.
            Assert.Contains("oak planks  →  Wood Oak Planks", Ui.Find<ListBox>(preview).Items.Cast<string>());
            Ui.Find<StudioToggle>(preview).Checked = true;
            // With highlighting on, all 51 boxes take the accent colour; turning it off removes
            // the accent from every box.
            Assert.Equal(51, desk.fly.Colors.Count(c => c == StudioTheme.Accent));
            Ui.Find<StudioToggle>(preview).Checked = false;
            Assert.DoesNotContain(StudioTheme.Accent, desk.fly.Colors);
            preview.Close();
        }
    }

    [Fact]
    public void AnOpenTrapdoorStandsAgainstTheSideItsFacingNames()
    {
        // Points hold four x, y, z corners; UV is left empty because only positions are compared.
        var quad = new ModelQuad { Points = new float[] { 0, 0, 0, 1, 0, 0, 1, 2, 1, 0, 2, 1 }, UV = new float[8] };
        var east = ModelPlacement.Trapdoor(new[] { quad }, "minecraft:oak_trapdoor[facing=east,half=bottom,open=true]")[0].Points;
        var none = ModelPlacement.Trapdoor(new[] { quad }, "minecraft:oak_trapdoor[half=bottom,open=true]")[0].Points;
        Assert.Equal(new[] { 0.4f, 1, 0, 0.4f, 1, 1, 0, 0, 1, 0, 0, 0 }, east);
        // Without a facing, the panel is placed differently from the east case, as the two
        // expected arrays show.
        Assert.Equal(new[] { 0, 1, 0.6f, 1, 1, 0.6f, 1, 0, 1, 0, 0, 1 }, none);
    }
}

public class HytaleTests
{
    [Fact]
    public void ConnectingTheArchiveMatchesTheBuildAndAnyOtherZipIsRefused()
    {
        string other = Path.GetTempFileName() + ".zip";
        // A zip holding only a text entry is enough to be refused.
        using (var zip = ZipFile.Open(other, ZipArchiveMode.Create)) zip.CreateEntry("readme.txt");
        // Blocks is static, so it is cleared to keep loads from earlier tests out of this one.
        HytaleAssets.Blocks.Clear();
        using (var desk = Ui.Open("sample.schem"))
        {
            Assert.Throws<InvalidDataException>(() => desk.ConnectHytaleAssets(other));
            // A refused archive leaves every match empty.
            Assert.All(desk.hytaleMatches, Assert.Null);
            desk.ConnectHytaleAssets(Ui.Data("Assets.zip"));
            // Skip(1) passes over the first palette entry; the next six entries each get the named
            // block.
            Assert.Equal(new[] { "Rock_Stone", "Wood_Oak_Planks", "Wood_Oak_Fence", "Wood_Oak_Door", "Wood_Oak_Trapdoor", "Wood_Oak_Stairs" }, desk.hytaleMatches.Skip(1).Take(6).Select(m => m.Block.Id));
        }
    }

    [Fact]
    public void TheMatchListRatesEachSolidBlockAndShowsTheSelectedReason()
    {
        HytaleAssets.Blocks.Clear();
        using (var desk = Ui.Open("sample.schem"))
        {
            string[] details = new string[2];
            int rows = 0;
            // Queued before Ui.Tool, whose own handler opens the matches dialog from the tools
            // dialog. Before connecting, the detail label asks for textures.
            Ui.Next("Hytale matches", f => { rows = Ui.Find<ListBox>(f).Items.Count; details[0] = Ui.Find<Label>(f, l => l.Text != "").Text; f.Close(); });
            Ui.Tool(desk, "View", "Hytale matches");
            desk.ConnectHytaleAssets(Ui.Data("Assets.zip"));
            // Row 7 is read after connecting, when the reason comes from the archive.
            Ui.Next("Hytale matches", f => { Ui.Find<ListBox>(f).SelectedIndex = 7; details[1] = Ui.Find<Label>(f, l => l.Text != "").Text; f.Close(); });
            Ui.Tool(desk, "View", "Hytale matches");
            Assert.Equal(8, rows);
            Assert.Equal(new[] { "Connect Hytale textures to check this block.", "Invisible source marker; no placement required." }, details);
        }
    }

    [Fact]
    public void AChosenReplacementIsSavedForTheBuildAndAnUnlitChoiceForALitSourceIsFlagged()
    {
        string file = Ui.Copy("sample.schem");
        using (var desk = Ui.Open(null))
        {
            desk.Open(file);
            desk.ConnectHytaleAssets(Ui.Data("Assets.zip"));
            // The chooser row whose text starts with the stone block's name is selected before
            // Choose.
            Ui.Next("Choose a replacement for torch", f => { var list = Ui.Find<ListBox>(f); list.SelectedIndex = list.Items.Cast<string>().ToList().FindIndex(i => i.StartsWith("Rock Stone  ·")); Ui.Click(f, "Choose"); });
            // Palette index 7 is the torch, as the choice key below shows.
            desk.ChooseHytaleBlock(7);
            Assert.Equal("Rock_Stone", desk.state.Choices["minecraft:torch"]);
            // The stone block gives no light, so the lit torch's chosen match is flagged.
            Assert.Equal("Your choice · no light", MatchConfidence.Assess("minecraft:torch", desk.hytaleMatches[7]).Label);
        }
        using (var desk = Ui.Open(null))
        {
            desk.Open(file);
            desk.ConnectHytaleAssets(Ui.Data("Assets.zip"));
            // The saved choice returns on reopening and is marked as chosen by the user.
            Assert.True(desk.hytaleMatches[7].UserChosen);
        }
    }

    [Fact]
    public void MatchingFallsBackByTypeAndNameWords()
    {
        // Load fills the static Blocks list that Match searches.
        HytaleAssets.Load(Ui.Data("Assets.zip"));
        var stone = HytaleAssets.Blocks.Single(b => b.Id == "Rock_Stone");
        // Offering stone for stairs needs the user to decide.
        Assert.Equal("Needs your choice", MatchConfidence.Candidate("minecraft:oak_stairs[facing=east]", stone, null).Label);
        Assert.Equal("Approximation", MatchConfidence.Assess("minecraft:stone_bricks", HytaleAssets.Match("minecraft:stone_bricks", null)).Label);
        var none = HytaleAssets.Match("minecraft:glass_pane[east=true]", null);
        Assert.Null(none.Block);
        // With no block of the same type sharing a name word, Match returns no block and Assess
        // explains why.
        Assert.Equal("No Hytale block of the same type shares a word of its name.", MatchConfidence.Assess("minecraft:glass_pane", none).Detail);
    }
}

public class UpdateTests
{
    [Fact]
    public void ACheckWithoutAWorkingAddressSaysItCouldNotCheck()
    {
        using (var desk = Ui.Open(null))
        {
            string message = null;
            // The second label of the updates dialog carries the result text.
            Ui.Next("Updates", f => { message = f.Controls.OfType<Label>().ElementAt(1).Text; f.Close(); });
            desk.CheckUpdates(true);
            Ui.Until(() => message != null);
            Assert.StartsWith("Couldn’t check for updates.", message);
            // A failed check does not show the update notice.
            Assert.False(desk.updateNotice.Visible);
        }
    }

    [Fact]
    public void TurningStartupChecksOffIsSavedForTheNextStart()
    {
        using (var desk = Ui.Open(null))
        {
            Ui.Next("Updates", f => { Ui.Find<StudioToggle>(f).Checked = false; f.Close(); });
            desk.ShowUpdates();
        }
        // The second desk finds the toggle off because both desks share the run's configuration
        // folder.
        using (var desk = Ui.Open(null)) Assert.False(desk.updatePreferences.CheckOnStartup);
    }

    [Fact]
    public void ReleaseInformationIsCheckedBeforeItIsTrusted()
    {
        // Builds a manifest from its three fields so each test line changes one of them.
        string Manifest(int schema, string version, string url) => "{\"schema\":" + schema + ",\"version\":\"" + version + "\",\"downloadUrl\":\"" + url + "\"}";
        // A leading byte-order mark is accepted.
        Assert.Equal("1.6", ReleaseCheck.Parse("\uFEFF" + Manifest(1, "1.6", "https://example.org/d")).version);
        // The manifest is rejected for an unknown schema, a version that is not numeric, a plain
        // http link or a link carrying user credentials.
        Assert.Throws<InvalidDataException>(() => ReleaseCheck.Parse(Manifest(2, "1.6", "https://example.org/d")));
        Assert.Throws<InvalidDataException>(() => ReleaseCheck.Parse(Manifest(1, "next", "https://example.org/d")));
        Assert.Throws<InvalidDataException>(() => ReleaseCheck.Parse(Manifest(1, "1.6", "http://example.org/d")));
        Assert.Throws<InvalidDataException>(() => ReleaseCheck.Https("https://user:pw@example.org/d"));
        Assert.True(ReleaseCheck.Newer(new ReleaseInfo { version = "1.5.3" }));
        Assert.False(ReleaseCheck.Newer(new ReleaseInfo { version = "1.5.2.0" }));
    }
}
