using System.Collections.Generic;
using System.Drawing;
using System.Linq;

/// <summary>
/// Selection searches. Each returns only solid cells, as indices x + z*W + y*W*L.
/// </summary>
internal static class BuildSelection
{
    /// <summary>
    /// Floods from index through cells of the same block name, whatever their state: 4 neighbours
    /// on the layer, or 6 in 3D. A scope keeps the flood inside it.
    /// </summary>
    public static HashSet<int> Connected(Build b, int index, bool threeD, BuildSection scope)
    {
        var found = new HashSet<int>();
        int layer = b.W * b.L;
        if (!b.Solid(b.Data[index])) return found;
        string name = Name(b, b.Data[index]);
        var open = new Stack<int>();
        open.Push(index);
        found.Add(index);
        while (open.Count > 0)
        {
            int i = open.Pop(), x = i % b.W, z = i / b.W % b.L, y = i / layer;
            foreach (var n in new[] { new[] { x - 1, y, z }, new[] { x + 1, y, z }, new[] { x, y, z - 1 }, new[] { x, y, z + 1 }, new[] { x, y - 1, z }, new[] { x, y + 1, z } }.Take(threeD ? 6 : 4))
            {
                if (n[0] < 0 || n[1] < 0 || n[2] < 0 || n[0] >= b.W || n[1] >= b.H || n[2] >= b.L || (scope != null && !scope.Contains(n[0], n[1], n[2]))) continue;
                int cell = n[0] + n[2] * b.W + n[1] * layer;
                if (!found.Contains(cell) && b.Solid(b.Data[cell]) && Name(b, b.Data[cell]) == name) { found.Add(cell); open.Push(cell); }
            }
        }
        return found;
    }

    /// <summary>
    /// The rectangle from anchor to point on layer y (X is x, Y is z, both inclusive) is the
    /// pattern; every place on the layer holding the same palette indices unturned is a copy. A
    /// copy must lie wholly inside the scope.
    /// </summary>
    public static HashSet<int> Pattern(Build b, int y, Point anchor, Point point, BuildSection scope)
    {
        int x0 = System.Math.Min(anchor.X, point.X), z0 = System.Math.Min(anchor.Y, point.Y);
        var pattern = new BuildSection { X0 = x0, Y0 = y, Z0 = z0, X1 = System.Math.Max(anchor.X, point.X), Y1 = y, Z1 = System.Math.Max(anchor.Y, point.Y) };
        return Copies(b, pattern, scope, true);
    }

    /// <summary>
    /// Every place in the build holding the section's blocks unturned, the section itself included.
    /// </summary>
    public static HashSet<int> VolumePattern(Build b, BuildSection pattern) { return Copies(b, pattern, null, false); }

    static HashSet<int> Copies(Build b, BuildSection p, BuildSection scope, bool onItsLayer)
    {
        var found = new HashSet<int>();
        int w = p.X1 - p.X0 + 1, h = p.Y1 - p.Y0 + 1, l = p.Z1 - p.Z0 + 1, layer = b.W * b.L;
        for (int oy = onItsLayer ? p.Y0 : 0; oy <= (onItsLayer ? p.Y0 : b.H - h); oy++)
            for (int oz = 0; oz <= b.L - l; oz++)
                for (int ox = 0; ox <= b.W - w; ox++)
                {
                    if (scope != null && !(scope.Contains(ox, oy, oz) && scope.Contains(ox + w - 1, oy + h - 1, oz + l - 1))) continue;
                    bool same = true;
                    for (int y = 0; y < h && same; y++)
                        for (int z = 0; z < l && same; z++)
                            for (int x = 0; x < w && same; x++)
                                same = b.At(ox + x, oy + y, oz + z) == b.At(p.X0 + x, p.Y0 + y, p.Z0 + z);
                    if (!same) continue;
                    for (int y = 0; y < h; y++)
                        for (int z = 0; z < l; z++)
                            for (int x = 0; x < w; x++)
                            {
                                int cell = ox + x + (oz + z) * b.W + (oy + y) * layer;
                                if (b.Solid(b.Data[cell])) found.Add(cell);
                            }
                }
        return found;
    }

    static string Name(Build b, int block) { return b.Palette[block].Split('[')[0]; }
}
