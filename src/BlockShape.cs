/*
 * Turns a block-state string of the form name[key=value,...] into a coarse shape: a kind label
 * plus axis-aligned boxes measured in fractions of one block. Read parses the properties once,
 * then picks a branch by name suffix. If that branch yields no boxes and the name starts with
 * minecraft:, it tries exact or partial names instead. Names that match nothing keep Kind "cube",
 * and whenever no box is produced, as for cobwebs, Boxes stays null. Footprint projects one box
 * onto the X/Z plane, turned in quarter steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal struct ShapeBox
{
    /// <summary>
    /// X, Y, Z is the minimum corner; W, H and D are the extents along X, Y and Z, where 1 is a
    /// full block.
    /// </summary>
    public float X, Y, Z, W, H, D;
    public ShapeBox(float x, float y, float z, float w, float h, float d)
    {
        X = x; Y = y; Z = z; W = w; H = h; D = d;
    }
}

internal class BlockShape
{
    /// <summary>
    /// Partial is true for every kind but "cube", including "web", which carries no boxes.
    /// </summary>
    public string Kind = "cube";
    public ShapeBox[] Boxes;
    public bool Partial { get { return Kind != "cube"; } }

    public static BlockShape Read(string state)
    {
        var r = new BlockShape();
        // The name is everything before the first '['. A null state acts as an empty string, so it
        // yields no properties and no boxes.
        var name = (state ?? "").Split('[')[0];
        var props = new Dictionary<string, string>();
        var bracket = (state ?? "").IndexOf('[');
        if (bracket >= 0)
            foreach (var part in state.Substring(bracket + 1).TrimEnd(']').Split(','))
            {
                var i = part.IndexOf('=');
                // Parts with no '=' or a leading '=' are skipped, and a repeated key keeps its
                // last value.
                if (i > 0) props[part.Substring(0, i)] = part.Substring(i + 1);
            }
        // Missing keys read as "", so tests against "true" and similar values simply fail.
        Func<string, string> p = k => props.ContainsKey(k) ? props[k] : "";
        var facings = new[] { "north", "east", "south", "west" };
        // Maps north, east, south and west to 0..3. A missing or other facing such as up gives -1,
        // which is clamped to 0.
        var f = Math.Max(0, Array.IndexOf(facings, p("facing")));
        var boxes = new List<ShapeBox>();

        if (name.EndsWith("_fence") || name.EndsWith("_wall") || name.EndsWith("_pane") || name.EndsWith(":iron_bars"))
        {
            var fence = name.EndsWith("_fence"); var wall = name.EndsWith("_wall");
            r.Kind = fence ? "fence" : wall ? "wall" : "pane";
            // side centres the post: a fence width of 0.25 gives side 0.375, so the post spans
            // 0.375 to 0.625.
            float width = fence ? 0.25f : wall ? 0.5f : 0.125f; float side = (1 - width) / 2; bool post = false;
            foreach (var d in new[] { "north", "east", "south", "west" })
            {
                // An arm counts when the property is "true" (fences, panes) or "low"/"tall"
                // (walls); post notes that at least one arm exists.
                var connected = p(d); if (connected != "true" && connected != "low" && connected != "tall") continue; post = true;
                float height = wall ? (connected == "tall" ? 1.5f : 1f) : 1f;
                // Arms reach from the block edge to the far side of the post. A pane's north arm
                // starts at z=0 and spans 0.5+0.0625=0.5625, while an east arm runs from side out
                // to x=1.
                float x = d == "west" ? 0 : side, z = d == "north" ? 0 : side;
                float sx = d == "east" || d == "west" ? 0.5f + width / 2 : width;
                float sz = d == "north" || d == "south" ? 0.5f + width / 2 : width;
                if (fence)
                {
                    // Fences get two thin rails per arm instead of a solid arm: 0.1875 high at y
                    // 0.375 and 0.75, centred across 0.4375 to 0.5625.
                    float dx = d == "west" ? 0f : d == "east" ? 0.5f : 0.4375f, dz = d == "north" ? 0f : d == "south" ? 0.5f : 0.4375f;
                    float bw = d == "east" || d == "west" ? 0.5f : 0.125f, bd = d == "north" || d == "south" ? 0.5f : 0.125f;
                    boxes.Add(new ShapeBox(dx, 0.375f, dz, bw, 0.1875f, bd));
                    boxes.Add(new ShapeBox(dx, 0.75f, dz, bw, 0.1875f, bd));
                }
                else boxes.Add(new ShapeBox(x, 0, z, sx, height, sz));
            }
            // Fences and panes always get the centre post. A wall drops it only when up=false and
            // at least one arm exists, so every branch here adds at least one box.
            if (!wall || p("up") != "false" || !post)
                boxes.Add(new ShapeBox(side, 0, side, width, fence ? 1.25f : wall ? 1.5f : 1f, width));
        }
        else if (name.EndsWith("_fence_gate"))
        {
            // Facing north or south (even f) puts the posts at x=0 and x=0.875; east and west swap
            // X and Z.
            r.Kind = "gate"; bool sideways = f % 2 == 0; bool open = p("open") == "true";
            boxes.Add(sideways ? new ShapeBox(0, 0, 0.375f, 0.125f, 1, 0.25f) : new ShapeBox(0.375f, 0, 0, 0.25f, 1, 0.125f));
            boxes.Add(sideways ? new ShapeBox(0.875f, 0, 0.375f, 0.125f, 1, 0.25f) : new ShapeBox(0.375f, 0, 0.875f, 0.25f, 1, 0.125f));
            // A closed gate gets two horizontal rails between the posts; an open one gets two
            // leaves swung back over the half from 0.5 to 1.
            if (!open)
            {
                foreach (var y in new float[] { 0.375f, 0.75f })
                    boxes.Add(sideways ? new ShapeBox(0.125f, y, 0.4375f, 0.75f, 0.1875f, 0.125f) : new ShapeBox(0.4375f, y, 0.125f, 0.125f, 0.1875f, 0.75f));
            }
            else
            {
                boxes.Add(sideways ? new ShapeBox(0.0625f, 0.375f, 0.5f, 0.125f, 0.5625f, 0.5f) : new ShapeBox(0.5f, 0.375f, 0.0625f, 0.5f, 0.5625f, 0.125f));
                boxes.Add(sideways ? new ShapeBox(0.8125f, 0.375f, 0.5f, 0.125f, 0.5625f, 0.5f) : new ShapeBox(0.5f, 0.375f, 0.8125f, 0.5f, 0.5625f, 0.125f));
            }
        }
        else if (name.EndsWith("_trapdoor"))
        {
            r.Kind = "trapdoor";
            // An open trapdoor stands against an edge chosen by facing. A closed one lies flat,
            // 0.1875 thick, at y=0 or at y=0.8125 for the top half.
            if (p("open") == "true") boxes.Add(EdgePanel(f));
            else boxes.Add(new ShapeBox(0, p("half") == "top" ? 0.8125f : 0, 0, 1, 0.1875f, 1));
        }
        else if (name.EndsWith("_door"))
        {
            r.Kind = "door";
            // Opening turns the panel a quarter: hinge right adds 3 (one step back), any other
            // hinge adds 1. Facing east (1), open, hinge left gives 2, so the panel sits at z=0.
            if (p("open") == "true") f = (f + (p("hinge") == "right" ? 3 : 1)) % 4;
            boxes.Add(EdgePanel(f));
        }
        else if (name.EndsWith("_pressure_plate") || name.EndsWith("_carpet"))
        {
            r.Kind = "plate";
            boxes.Add(name.EndsWith("_carpet") ? new ShapeBox(0, 0, 0, 1, 0.0625f, 1) : new ShapeBox(0.0625f, 0, 0.0625f, 0.875f, 0.0625f, 0.875f));
        }
        else if (name.EndsWith(":chain") || name.EndsWith(":end_rod"))
        {
            r.Kind = "rod"; var axis = p("axis");
            // An end rod with no axis derives it from facing: east/west gives x, north/south gives
            // z, anything else gives y. A chain with no axis also gets the vertical box.
            if (name.EndsWith(":end_rod") && axis == "") axis = p("facing") == "east" || p("facing") == "west" ? "x" : p("facing") == "north" || p("facing") == "south" ? "z" : "y";
            boxes.Add(axis == "x" ? new ShapeBox(0, 0.4375f, 0.4375f, 1, 0.125f, 0.125f) : axis == "z" ? new ShapeBox(0.4375f, 0.4375f, 0, 0.125f, 0.125f, 1) : new ShapeBox(0.4375f, 0, 0.4375f, 0.125f, 1, 0.125f));
        }
        else if (name.EndsWith(":cobweb")) r.Kind = "web";

        // Substring(10) strips the ten-character "minecraft:" prefix.
        if (boxes.Count == 0 && name.StartsWith("minecraft:"))
        {
            var n = name.Substring(10);
            if (n.EndsWith("_button"))
            {
                r.Kind = "button"; var face = p("face");
                // Floor and ceiling buttons lie flat and centred. Wall buttons use f: north (0)
                // sits at z=0.875, south at z=0, east (1) at x=0, and west at x=0.875.
                boxes.Add(face == "floor" ? new ShapeBox(0.3f, 0, 0.35f, 0.4f, 0.125f, 0.3f) : face == "ceiling" ? new ShapeBox(0.3f, 0.875f, 0.35f, 0.4f, 0.125f, 0.3f) : f % 2 == 0 ? new ShapeBox(0.3f, 0.35f, f == 0 ? 0.875f : 0, 0.4f, 0.3f, 0.125f) : new ShapeBox(f == 1 ? 0 : 0.875f, 0.35f, 0.3f, 0.125f, 0.3f, 0.4f));
            }
            else if (n.EndsWith("_bed"))
            {
                r.Kind = "bed"; boxes.Add(new ShapeBox(0, 0.18f, 0, 1, 0.38f, 1));
                foreach (var x in new float[] { 0.07f, 0.8f }) foreach (var z in new float[] { 0.07f, 0.8f }) boxes.Add(new ShapeBox(x, 0, z, 0.13f, 0.18f, 0.13f));
            }
            else if (n.EndsWith("_banner")) { r.Kind = "banner"; boxes.Add(new ShapeBox(0.125f, 0.15f, 0.47f, 0.75f, 0.82f, 0.06f)); if (!n.Contains("wall")) boxes.Add(new ShapeBox(0.46f, 0, 0.46f, 0.08f, 1, 0.08f)); }
            else if (n == "stonecutter") { r.Kind = "workstation"; boxes.Add(new ShapeBox(0, 0, 0, 1, 0.56f, 1)); boxes.Add(new ShapeBox(0.45f, 0.56f, 0.13f, 0.1f, 0.4f, 0.74f)); }
            else if (n == "brewing_stand") { r.Kind = "workstation"; boxes.Add(new ShapeBox(0.12f, 0, 0.12f, 0.76f, 0.12f, 0.76f)); boxes.Add(new ShapeBox(0.44f, 0.12f, 0.44f, 0.12f, 0.76f, 0.12f)); boxes.Add(new ShapeBox(0.14f, 0.4f, 0.44f, 0.72f, 0.08f, 0.12f)); }
            else if (n == "enchanting_table") { r.Kind = "workstation"; boxes.Add(new ShapeBox(0, 0, 0, 1, 0.75f, 1)); boxes.Add(new ShapeBox(0.16f, 0.78f, 0.25f, 0.68f, 0.13f, 0.5f)); }
            else if (n == "lectern") { r.Kind = "workstation"; boxes.Add(new ShapeBox(0, 0, 0, 1, 0.12f, 1)); boxes.Add(new ShapeBox(0.36f, 0.12f, 0.36f, 0.28f, 0.55f, 0.28f)); boxes.Add(new ShapeBox(0.05f, 0.67f, 0.1f, 0.9f, 0.2f, 0.8f)); }
            else if (n == "grindstone") { r.Kind = "workstation"; boxes.Add(new ShapeBox(0.2f, 0, 0.2f, 0.16f, 0.65f, 0.6f)); boxes.Add(new ShapeBox(0.64f, 0, 0.2f, 0.16f, 0.65f, 0.6f)); boxes.Add(new ShapeBox(0.35f, 0.3f, 0.12f, 0.3f, 0.65f, 0.76f)); }
            else if (n.Contains("anvil")) { r.Kind = "workstation"; boxes.Add(new ShapeBox(0.1f, 0, 0.18f, 0.8f, 0.2f, 0.64f)); boxes.Add(new ShapeBox(0.3f, 0.2f, 0.3f, 0.4f, 0.5f, 0.4f)); boxes.Add(new ShapeBox(0.06f, 0.7f, 0.18f, 0.88f, 0.3f, 0.64f)); }
            else if (n == "composter" || n == "hopper")
            {
                // The bowl is a floor slab plus four side walls; a hopper lifts it to 0.35 and
                // adds a spout beneath it.
                r.Kind = "workstation"; float bottom = n == "hopper" ? 0.35f : 0;
                boxes.Add(new ShapeBox(0, bottom, 0, 1, 0.15f, 1));
                foreach (var a in new float[] { 0f, 0.85f }) boxes.Add(new ShapeBox(a, bottom, 0, 0.15f, 1 - bottom, 1));
                foreach (var z in new float[] { 0f, 0.85f }) boxes.Add(new ShapeBox(0.15f, bottom, z, 0.7f, 1 - bottom, 0.15f));
                if (n == "hopper") boxes.Add(new ShapeBox(0.37f, 0, 0.37f, 0.26f, 0.35f, 0.26f));
            }
            else if (n.Contains("lightning_rod")) { r.Kind = "rod"; boxes.Add(new ShapeBox(0.4375f, 0, 0.4375f, 0.125f, 1, 0.125f)); }
            else if (n == "scaffolding") { r.Kind = "scaffolding"; boxes.Add(new ShapeBox(0, 0.88f, 0, 1, 0.12f, 1)); foreach (var x in new float[] { 0f, 0.875f }) foreach (var z in new float[] { 0f, 0.875f }) boxes.Add(new ShapeBox(x, 0, z, 0.125f, 0.88f, 0.125f)); }
            else if (n == "repeater" || n == "comparator" || n == "daylight_detector" || n == "redstone_wire" || n == "tripwire" || n == "resin_clump" || n == "leaf_litter") { r.Kind = "plate"; boxes.Add(new ShapeBox(0.04f, 0, 0.04f, 0.92f, n == "redstone_wire" || n == "tripwire" ? 0.025f : 0.125f, 0.92f)); }
            else if (n == "glow_lichen" || n == "sculk_vein")
            {
                r.Kind = "vine";
                // Adds a 0.02-thick sheet for each face that is "true", falling back to a floor
                // sheet when none is set; boxes is empty on entry, so the count test only sees
                // these sheets.
                if (p("up") == "true") boxes.Add(new ShapeBox(0, 0.98f, 0, 1, 0.02f, 1)); if (p("down") == "true") boxes.Add(new ShapeBox(0, 0, 0, 1, 0.02f, 1)); if (p("north") == "true") boxes.Add(new ShapeBox(0, 0, 0, 1, 1, 0.02f)); if (p("south") == "true") boxes.Add(new ShapeBox(0, 0, 0.98f, 1, 1, 0.02f)); if (p("east") == "true") boxes.Add(new ShapeBox(0.98f, 0, 0, 0.02f, 1, 1)); if (p("west") == "true") boxes.Add(new ShapeBox(0, 0, 0, 0.02f, 1, 1)); if (boxes.Count == 0) boxes.Add(new ShapeBox(0, 0, 0, 1, 0.02f, 1));
            }
            else if (n == "cake") { r.Kind = "cake"; boxes.Add(new ShapeBox(0.06f, 0, 0.06f, 0.88f, 0.5f, 0.88f)); }
            else if (n == "snow") { r.Kind = "snow"; int layers; int.TryParse(p("layers"), out layers); boxes.Add(new ShapeBox(0, 0, 0, 1, Math.Max(1, layers) / 8f, 1)); }
        }
        // When nothing was produced, Boxes stays null rather than an empty array.
        if (boxes.Count > 0) r.Boxes = boxes.ToArray();
        return r;
    }

    private static ShapeBox EdgePanel(int direction)
    {
        // Builds a full-height panel 0.1875 thick: 0 sits against z=1, 1 against x=0, 2 against
        // z=0, and 3 against x=1.
        return direction == 0 ? new ShapeBox(0, 0, 0.8125f, 1, 1, 0.1875f) : direction == 1 ? new ShapeBox(0, 0, 0, 0.1875f, 1, 1) : direction == 2 ? new ShapeBox(0, 0, 0, 1, 1, 0.1875f) : new ShapeBox(0.8125f, 0, 0, 0.1875f, 1, 1);
    }

    public static RectangleF Footprint(ShapeBox box, int rotation)
    {
        float x = box.X, z = box.Z, w = box.W, d = box.D;
        // Any rotation other than 0, 1 or 2 acts as 3. At rotation 1, x=0, z=0, w=0.5, d=0.25
        // becomes (0.75, 0, 0.25, 0.5).
        return rotation == 0 ? new RectangleF(x, z, w, d) : rotation == 1 ? new RectangleF(1 - z - d, x, d, w) : rotation == 2 ? new RectangleF(1 - x - w, 1 - z - d, w, d) : new RectangleF(z, 1 - x - w, d, w);
    }
}
