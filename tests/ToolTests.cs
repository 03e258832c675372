/*
 * Runs the select, section, layer-progress and bookmark tools through the tools dialog, and checks
 * the BuildSelection rules directly on a small layer. Block indices in the sample are (y × 5 + z)
 * × 6 + x, and in the test layer they are z × 4 + x. Tool runs can finish after a delay, so
 * callers wait until toolBusy clears before reading toolSelection.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class ToolTests
{
    /// <summary>
    /// Picks a select tool, clicks each x, z pair in turn and waits for the tool before returning
    /// the desk's selection.
    /// </summary>
    static HashSet<int> Select(Desk desk, string tool, params int[] clicks)
    {
        Ui.Tool(desk, "Select", tool);
        for (int i = 0; i < clicks.Length; i += 2) Ui.Click(desk, clicks[i], clicks[i + 1]);
        Ui.Until(() => !desk.toolBusy);
        return desk.toolSelection;
    }

    [Fact]
    public void TheToolsDialogOffersOnlyStartToolsWithoutABuildAndRunsTheChosenTool()
    {
        using (var desk = Ui.Open(null))
        {
            var enabled = new List<bool>();
            // Without a build, Open build is enabled and Layer progress is not.
            Ui.Next("Tools", f => { enabled.Add(Ui.Find<Button>(f, b => b.Text == "Open build").Enabled); Ui.Click(f, "Build tools"); enabled.Add(Ui.Find<Button>(f, b => b.Text == "Layer progress").Enabled); f.Close(); });
            desk.ShowTools();
            Assert.Equal(new[] { true, false }, enabled);
            desk.Open(Ui.Copy("sample.schem"));
            Ui.Tool(desk, "View", "Measure");
            Assert.Equal("measure", desk.tool);
        }
    }

    [Fact]
    public void SelectionsFindJoinedBlocksAndPatternCopiesAndMarkThemDone()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            Assert.Equal(new[] { 7, 8 }, Select(desk, "Connected blocks", 1, 1).OrderBy(i => i));
            // In 3D the plank pair also joins index 37, that is (1 × 5 + 1) × 6 + 1: cell 1,1 on
            // layer 1.
            Assert.Equal(new[] { 7, 8, 37 }, Select(desk, "Connected blocks in 3D", 1, 1).OrderBy(i => i));
            // Copies of the pair 7, 8 lie at 10, 11 (x 4–5, z 1) and 19, 20 (x 1–2, z 3).
            Assert.Equal(new[] { 7, 8, 10, 11, 19, 20 }, Select(desk, "Repeating pattern", 1, 1, 2, 1).OrderBy(i => i));
            Assert.StartsWith("6 blocks selected", desk.status.Text);
            Ui.Tool(desk, "Build tools", "Mark selection completed");
            Assert.Equal(6, desk.checkedBlocks.Count);
            // One undo clears all six marks made by a single command.
            desk.UndoRedo(false);
            Assert.Empty(desk.checkedBlocks);
            Ui.Tool(desk, "Build tools", "Clear selection");
            Assert.Empty(desk.toolSelection);
        }
    }

    [Fact]
    public void ASectionFromTheSelectionIsNamedActiveAndKeepsSelectionsAndCopiesToIt()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            Select(desk, "Connected blocks", 1, 1);
            Ui.Next("Section name", f => { Ui.Find<TextBox>(f).Text = " "; Ui.Click(f, "OK"); });
            // A blank name is refused with an exception raised through the tool call.
            Assert.Throws<InvalidDataException>(() => Ui.Tool(desk, "Build tools", "Section from selection"));
            Select(desk, "Repeating pattern", 1, 1, 2, 1);
            Ui.Next("Section name", f => { Ui.Find<TextBox>(f).Text = "Planks"; Ui.Click(f, "OK"); });
            Ui.Tool(desk, "Build tools", "Section from selection");
            // The new section becomes the active entry in the section list.
            Assert.Equal("Planks", desk.sections.Text);
            Assert.Equal(9, Select(desk, "Connected blocks", 3, 2).Count);
            desk.sections.SelectedIndex = 0;
            // Entry 0 of the section list means no section.
            Assert.Null(desk.section);
            desk.SetSection(new BuildSection { X0 = 1, Z0 = 1, X1 = 2, Z1 = 1 });
            Ui.Tool(desk, "Select", "Matching copies of section");
            Ui.Until(() => !desk.toolBusy);
            // The section covering the plank pair finds the same six copies as the
            // repeating-pattern tool.
            Assert.Equal(new[] { 7, 8, 10, 11, 19, 20 }, desk.toolSelection.OrderBy(i => i));
        }
    }

    [Fact]
    public void LayerProgressCountsEachMaterialAndSelectsOrMarksIt()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            string[] rows = null, after = null;
            // Flattens each row into its name and two counts, separated by spaces.
            System.Func<Form, string[]> read = f => Ui.Find<ListView>(f).Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).ToArray();
            Ui.Next("Layer 0 progress", f => { rows = read(f); Ui.Find<ListView>(f).Items[1].Selected = true; Ui.Click(f, "Select remaining"); });
            Ui.Tool(desk, "Build tools", "Layer progress");
            // Layer 0 lists stone as 24 remaining and 0 done, and planks as 6 and 0.
            Assert.Equal(new[] { "stone 24 0", "oak planks 6 0" }, rows);
            Assert.Equal(6, desk.toolSelection.Count);
            Ui.Next("Layer 0 progress", f => { Ui.Find<ListView>(f).Items[0].Selected = true; Ui.Click(f, "Mark done"); after = read(f); f.Close(); });
            Ui.Tool(desk, "Build tools", "Layer progress");
            // After stone is marked done, its counts become 0 and 24 and it moves below planks.
            Assert.Equal(new[] { "oak planks 6 0", "stone 0 24" }, after);
        }
    }

    [Fact]
    public void BookmarksKeepTheFocusedBlockOrTheViewAndCanBeRenamedVisitedAndRemoved()
    {
        using (var desk = Ui.Open("sample.schem"))
        {
            Ui.Click(desk, 3, 2);
            Ui.Tool(desk, "Build tools", "Add bookmark");
            // In mode 3 the second bookmark saves the view instead of a block.
            desk.mode.SelectedIndex = 3;
            Ui.Tool(desk, "Build tools", "Add bookmark");
            string[] listed = null;
            Ui.Next("Bookmarks", f =>
            {
                listed = Ui.Find<ListBox>(f).Items.Cast<object>().Select(o => o.ToString()).ToArray();
                // Queued before Rename so the name dialog is answered when it opens.
                Ui.Next("Rename bookmark", p => { Ui.Find<TextBox>(p).Text = "Middle"; Ui.Click(p, "OK"); });
                Ui.Click(f, "Rename");
                // Going to the first bookmark returns to mode 0 and refocuses 3, 0, 2.
                Ui.Click(f, "Go to");
            });
            Ui.Tool(desk, "Build tools", "Bookmarks");
            Assert.Equal(new[] { "Bookmark 1  ·  3, 0, 2", "Bookmark 2  ·  saved view" }, listed);
            Assert.Equal("Middle", desk.state.Bookmarks[0].Name);
            Assert.Equal(0, desk.mode.SelectedIndex);
            Assert.Equal(new[] { 3, 0, 2 }, desk.focus);
            Ui.Next("Bookmarks", f => { Ui.Click(f, "Remove"); f.Close(); });
            Ui.Tool(desk, "Build tools", "Bookmarks");
            // Remove took the first bookmark, leaving the second.
            Assert.Equal("Bookmark 2", desk.state.Bookmarks.Single().Name);
        }
    }
}

public class SelectionRuleTests
{
    // A 4 × 1 × 3 layer: rows z = 0..2 of stone (1) and planks (2).
    static readonly Build Layer = new Build { W = 4, H = 1, L = 3, Palette = new[] { "minecraft:air", "minecraft:stone", "minecraft:oak_planks" }, Data = new[] { 2, 1, 2, 1, 2, 1, 2, 1, 0, 2, 1, 2 } };

    [Fact]
    public void ACopyCutByTheScopeIsNotACopy()
    {
        var scope = new BuildSection { X0 = 0, Z0 = 0, X1 = 2, Z1 = 2 };
        // Pattern at 0,0 and 1,0 is plank then stone. The copy at x 2–3 crosses X1 = 2 and is
        // dropped, leaving 4, 5 and the row-2 pair 9, 10.
        Assert.Equal(new[] { 0, 1, 4, 5, 9, 10 }, BuildSelection.Pattern(Layer, 0, new Point(0, 0), new Point(1, 0), scope).OrderBy(i => i));
    }

    [Fact]
    public void APatternOnTheLayersEdgeFindsItsCopies()
    {
        // Stone at 3,0 with plank to its left repeats at x 1–0 of rows 0 and 1, and at 10, 9 in
        // row 2. Index 11 is not matched because no stone lies to its right.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 9, 10 }, BuildSelection.Pattern(Layer, 0, new Point(3, 0), new Point(2, 0), null).OrderBy(i => i));
    }

    [Fact]
    public void ASectionLargerThanTheSpaceLeftOnlyMatchesWhereItFits()
    {
        // The 4 × 2 section matches only at z 0, since rows 1–2 differ from rows 0–1.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, BuildSelection.VolumePattern(Layer, new BuildSection { X0 = 0, Z0 = 0, X1 = 3, Z1 = 1 }).OrderBy(i => i));
        // Index 8 is air, and a search from it returns nothing.
        Assert.Empty(BuildSelection.Connected(Layer, 8, true, null));
    }
}
