/*
 * Drives the Desk form as a user would, through the Ui helper. Each test opens a desk, usually on
 * a fresh copy of the sample schematic. Any dialog answer is queued with Ui.Next before the call
 * that opens the dialog. The test then checks the desk's fields, its status text or pixels sampled
 * at cell centres. Those centres come from Ui.At using the build's width and length, so pixel
 * checks depend on the plan being drawn as centred square cells. Desk.Testing is a static flag
 * shared by every test, and only the first test changes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class DeskTests
{
    [Fact]
    public void StartShowsTheGuideWithOpenConnectAndClose()
    {
        string[] offered = null;
        // Where keeps only the titles that exist as buttons, so a missing button shortens the
        // array and the count assertion fails.
        Ui.Next("Welcome to the desk", f => { offered = new[] { "Open build", "Connect Hytale textures", "Close" }.Where(t => Ui.Find<Button>(f, b => b.Text == t) != null).ToArray(); Ui.Click(f, "Close"); });
        // The guide appears only with Testing off; the finally block restores the value that Ui's
        // static constructor sets for every other test.
        Desk.Testing = false;
        try { using (var desk = Ui.Open(null)) Ui.Until(() => offered != null); }
        finally { Desk.Testing = true; }
        Assert.Equal(3, offered.Length);
    }

    [Fact]
    public void OpeningASchematicShowsLayerZeroInBlockColoursAndPartialBlocksByFootprint()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            // The sample is 6 wide, 3 high and 5 long, which is why plan cells are located on a 6
            // × 5 grid.
            Assert.Equal(new[] { 6, 3, 5 }, new[] { desk.build.W, desk.build.H, desk.build.L });
            Assert.Contains("6 × 3 × 5", desk.summaryText.Text);
            Assert.Contains("0 of 40 blocks done", desk.summaryText.Text);
            // Cells 0,0 and 1,1 of layer 0 are read as the reference stone and plank colours.
            Color stone = Ui.Pixel(desk, Ui.At(desk, 0, 0, 6, 5)), plank = Ui.Pixel(desk, Ui.At(desk, 1, 1, 6, 5));
            Assert.NotEqual(stone, plank);
            Assert.Equal(stone, Ui.Pixel(desk, Ui.At(desk, 3, 2, 6, 5)));
            desk.SetLayer(1);
            // A fence's post and rails leave its cell's corners uncovered.
            Point fence = Ui.At(desk, 1, 0, 6, 5);
            // Adjacent cell centres are one cell apart, so this difference is the cell size in
            // pixels.
            int size = fence.X - Ui.At(desk, 0, 0, 6, 5).X;
            // Moving 2/5 of a cell up and left from the centre lands a tenth of a cell from the
            // corner, which the fence shape leaves uncovered.
            Assert.NotEqual(Ui.Pixel(desk, fence), Ui.Pixel(desk, new Point(fence.X - size * 2 / 5, fence.Y - size * 2 / 5)));
        }
    }

    [Fact]
    public void OpeningALevelDatImportsTheChosenRegion()
    {
        using (var desk = Ui.Open(null))
        {
            string[] listed = null;
            // Queued before Open, because Open shows the region dialog and does not return until
            // it is answered.
            Ui.Next("Choose a region", f =>
            {
                listed = new[] { Ui.Find<ComboBox>(f).Text, Ui.Find<ComboBox>(f, c => c.Text.StartsWith("minecraft:")).Text };
                var numbers = new List<NumericUpDown>();
                foreach (Control c in f.Controls) if (c is NumericUpDown n) numbers.Add(n);
                // Index 3 to 5 are read as the inclusive maxima by the result below: 3, 1, 3 give
                // a 4 × 2 × 4 build.
                numbers[3].Value = 3; numbers[4].Value = 1; numbers[5].Value = 3;
                Ui.Click(f, "Import");
            });
            desk.Open(Ui.Data("world/level.dat"));
            Assert.Equal(new[] { "world", "minecraft:overworld" }, listed);
            Assert.Equal(new[] { 4, 2, 4 }, new[] { desk.build.W, desk.build.H, desk.build.L });
            // At returns a palette index, and the palette keeps the full block state string.
            Assert.Equal("minecraft:oak_stairs[facing=north,half=bottom,shape=straight,waterlogged=false]", desk.build.Palette[desk.build.At(2, 1, 2)]);
        }
    }

    [Theory]
    [InlineData(-1)]
    [InlineData(29999999)]
    public void ARegionOfNoCellsOrOverSixtyMillionIsRefused(int maxX)
    {
        using (var desk = Ui.Open(null))
        {
            bool refused = false;
            // Two bad values are tried: −1 leaves no cells, and 29999999 with a y maximum of 319
            // makes a region beyond the limit in the test name.
            Ui.Next("Choose a region", f =>
            {
                var numbers = f.Controls.OfType<NumericUpDown>().ToArray();
                numbers[3].Value = maxX; numbers[4].Value = 319;
                // The refusal shows an untitled message box. refused is true only if the region
                // dialog is still visible then, which shows it stayed open instead of importing.
                // Cancel then lets Open return.
                Ui.Next("", m => { refused = f.Visible; m.Close(); Ui.Click(f, "Cancel"); });
                Ui.Click(f, "Import");
            });
            desk.Open(Ui.Data("world/level.dat"));
            Assert.True(refused);
            Assert.Null(desk.build);
        }
    }

    [Fact]
    public void ADamagedFileShowsTheImportersMessageAndCancelEndsTheImporter()
    {
        // GetTempFileName creates an empty file; adding .schem gives a new path, which is filled
        // with text that is not NBT.
        string bad = Path.GetTempFileName() + ".schem";
        File.WriteAllText(bad, "not a schematic");
        using (var desk = Ui.Open(null))
        {
            Assert.Equal("The file is not NBT data.", Assert.Throws<InvalidDataException>(() => desk.Open(bad)).Message);
            // Cancelling the progress dialog stops even a valid import, so build stays null.
            Ui.Next("Importing", f => Ui.Click(f, "Cancel"));
            desk.Open(Ui.Copy("sample.schem"));
            Assert.Null(desk.build);
        }
    }

    [Fact]
    public void LayerControlsModesAndRotationFollowTheRightCells()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            // The two layer controls mirror each other, and the desk's Y follows them.
            desk.layer.Value = 2;
            Assert.Equal(2, desk.verticalLayer.Value);
            desk.verticalLayer.Value = 1;
            Assert.Equal(1, desk.Y);
            Ui.Click(desk, "One layer down");
            Assert.Equal(0, desk.Y);
            desk.SetLayer(2);
            Point plankBelow = Ui.At(desk, 1, 1, 6, 5);
            // In mode 0 the cell above the layer-0 planks draws like cell 5,4. Modes 1 and 2 draw
            // it differently from each other, and mode 1 also differently from cell 5,4.
            Assert.Equal(Ui.Pixel(desk, Ui.At(desk, 5, 4, 6, 5)), Ui.Pixel(desk, plankBelow));
            desk.mode.SelectedIndex = 1;
            Color through = Ui.Pixel(desk, plankBelow);
            desk.mode.SelectedIndex = 2;
            Color plan = Ui.Pixel(desk, plankBelow);
            Assert.NotEqual(through, plan);
            Assert.NotEqual(Ui.Pixel(desk, Ui.At(desk, 5, 4, 6, 5)), through);
            desk.mode.SelectedIndex = 0;
            desk.SetLayer(1);
            // After the turn the grid is 5 cells across and 6 down, hence At with 5, 6 below.
            Ui.Click(desk, "Rotate the plan");
            // A quarter turn puts cell x, z at column L-1-z, row x: the door at 3,0 moves to 4,3.
            desk.ClickPlan(Ui.At(desk, 4, 3, 5, 6));
            // focus holds x, y, z, so the click reaches the door at 3,0 on layer 1.
            Assert.Equal(new[] { 3, 1, 0 }, desk.focus);
        }
    }

    [Fact]
    public void SearchDimsOtherBlocksAndMeasureGivesTheDistance()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            Color stone = Ui.Pixel(desk, Ui.At(desk, 0, 0, 6, 5)), plank = Ui.Pixel(desk, Ui.At(desk, 1, 1, 6, 5));
            desk.search.Text = "plank";
            // A search dims every non-matching block and leaves matching ones in their own colour.
            Assert.NotEqual(stone, Ui.Pixel(desk, Ui.At(desk, 0, 0, 6, 5)));
            Assert.Equal(plank, Ui.Pixel(desk, Ui.At(desk, 1, 1, 6, 5)));
            Ui.Click(desk, "Measure");
            Ui.Click(desk, 0, 0);
            Ui.Click(desk, 3, 4);
            // From 0,0 to 3,4: 7 apart is 3 + 4, span 8 is 7 + 1, 6 between is 8 − 2, and direct 5
            // is √(3² + 4²).
            Assert.Equal("DX 3 · DZ 4 · 7 apart · span 8 · 6 between · direct 5", desk.status.Text);
            // Clicks made while measuring do not mark blocks done.
            Assert.Empty(desk.checkedBlocks);
        }
    }

    [Fact]
    public void TheMinimapDrawsEachColumnsTopBlock()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            // The minimap appears later than the desk, so the test waits for it.
            Ui.Until(() => desk.minimapImage != null);
            Assert.Equal(desk.minimapImage.GetPixel(0, 0), desk.minimapImage.GetPixel(80, 60));
            Assert.NotEqual(desk.minimapImage.GetPixel(0, 0), desk.minimapImage.GetPixel(30, 30));
        }
    }

    [Fact]
    public void DoneMarksUndoRedoAndComeBackOnReopening()
    {
        // Both desks open this one copy, so the second reads what the first saved.
        string file = Ui.Copy("sample.schem");
        using (var desk = Ui.Open(null))
        {
            desk.Open(file);
            // Layer-0 index is z × 6 + x, so 1,1 is 7 and 2,1 is 8. The second click on 2,1 clears
            // its mark again.
            Ui.Click(desk, 1, 1);
            Ui.Click(desk, 2, 1);
            Ui.Click(desk, 2, 1);
            Assert.Equal(new[] { 7 }, desk.checkedBlocks);
            // Undo reverts only the last toggle, putting 8 back; redo removes it again.
            desk.UndoKeys(desk, new KeyEventArgs(Keys.Control | Keys.Z));
            Assert.Equal(new[] { 7, 8 }, desk.checkedBlocks.OrderBy(i => i));
            desk.UndoKeys(desk, new KeyEventArgs(Keys.Control | Keys.Y));
            Assert.Equal(new[] { 7 }, desk.checkedBlocks);
            desk.state.Bookmarks.Add(new BuildBookmark { Name = "Door", X = 3, Y = 1 });
            desk.state.Sections.Add(new BuildSection { Name = "Floor", X1 = 5, Z1 = 4 });
            desk.Save();
        }
        using (var desk = Ui.Open(null))
        {
            desk.Open(file);
            Assert.Equal(new[] { 7 }, desk.checkedBlocks);
            Assert.Equal("Door", desk.state.Bookmarks.Single().Name);
            Assert.Equal("Floor", desk.state.Sections.Single().Name);
        }
    }
}
