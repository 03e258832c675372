using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// A build as the importer hands it over: Data holds a palette index per cell, at
/// x + z*W + y*W*L.
/// </summary>
internal class Build
{
    public int W, H, L;
    public string[] Palette;
    public int[] Data;
    private bool[] solid;

    public int At(int x, int y, int z) { return Data[x + z * W + y * W * L]; }

    /// <summary>
    /// Air, cave air and void air are the only blocks that are not solid.
    /// </summary>
    public bool Solid(int block)
    {
        if (solid == null) solid = Palette.Select(p => { var n = p.Split('[')[0]; return n != "minecraft:air" && n != "minecraft:cave_air" && n != "minecraft:void_air"; }).ToArray();
        return solid[block];
    }
}

/// <summary>
/// What the desk keeps for one opened build and region: saved as JSON in the user's
/// application-data folder.
/// </summary>
internal class BuildState
{
    public List<BuildBookmark> Bookmarks = new List<BuildBookmark>();
    public List<BuildSection> Sections = new List<BuildSection>();
    public int[] Done = new int[0];
    public Dictionary<string, string> Choices = new Dictionary<string, string>();
}

internal class ImportWorld
{
    public string id;
    public string[] dimensions;
    public override string ToString() { return Path.GetFileName(id); }
}

internal class ImportReply
{
    public string error, blocks;
    public ImportWorld[] worlds;
    public int width, height, length;
    public string[] palette;
}

/// <summary>
/// Where the 3D view looks from: the point it turns around, its yaw and pitch in degrees and its
/// distance.
/// </summary>
internal class CameraData
{
    public float X, Y, Z, Yaw, Pitch, Distance;
    public CameraData Copy() { return (CameraData)MemberwiseClone(); }
}

internal class ToolChoice
{
    public string Group, Title, Description;
    public Action Run;
    public bool NeedsBuild { get { return Group != "Start"; } }
}

internal struct BlockPlacement
{
    public int Direction;

    /// <summary>
    /// Facing north, east, south, west gives 0..3; any other facing, or none, gives -1.
    /// </summary>
    public static BlockPlacement Read(string state)
    {
        var facing = (state ?? "").Split('[', ']', ',').FirstOrDefault(p => p.StartsWith("facing="));
        return new BlockPlacement { Direction = facing == null ? -1 : Array.IndexOf(new[] { "north", "east", "south", "west" }, facing.Substring(7)) };
    }
}
