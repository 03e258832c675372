// Stand-in for the desk's outside importer: a small working replacement written for this project.
// Usage: Importer.exe request.json reply.json. Reads Sponge schematics v2 and v3 and Java worlds
// (level.dat and 1.18+ region files) and answers as the desk's ImportReply expects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

static class Importer
{
    static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = 1 << 20 };

    static int Main(string[] args)
    {
        var reply = new Dictionary<string, object>();
        try
        {
            var request = Json.Deserialize<Dictionary<string, object>>(File.ReadAllText(args[0]));
            var path = (string)request["path"];
            if (Path.GetFileName(path).Equals("level.dat", StringComparison.OrdinalIgnoreCase))
            {
                if (!request.ContainsKey("world")) reply["worlds"] = new[] { World(path) };
                else Region(request, reply, args[1]);
            }
            else Schematic(path, reply, args[1]);
        }
        catch (Exception e) { reply.Clear(); reply["error"] = e.Message; }
        File.WriteAllText(args[1], Json.Serialize(reply));
        return 0;
    }

    static Dictionary<string, object> World(string levelDat)
    {
        var root = Nbt.Read(File.ReadAllBytes(levelDat));
        if (!(root.Get("Data") is Dictionary<string, object>)) throw new InvalidDataException("level.dat has no Data compound.");
        var folder = Path.GetDirectoryName(Path.GetFullPath(levelDat));
        var dimensions = Dimensions.Where(d => Directory.Exists(Path.Combine(folder, d.Value))).Select(d => d.Key).ToArray();
        if (dimensions.Length == 0) throw new InvalidDataException("This world has no region folders.");
        return new Dictionary<string, object> { { "id", folder }, { "dimensions", dimensions } };
    }

    static readonly Dictionary<string, string> Dimensions = new Dictionary<string, string>
    {
        { "minecraft:overworld", "region" }, { "minecraft:the_nether", Path.Combine("DIM-1", "region") }, { "minecraft:the_end", Path.Combine("DIM1", "region") }
    };

    static void Schematic(string path, Dictionary<string, object> reply, string output)
    {
        var root = Nbt.Read(File.ReadAllBytes(path));
        // Version 3 nests everything in a "Schematic" compound and keeps palette and data in "Blocks".
        var schematic = root.Get("Schematic") as Dictionary<string, object> ?? root;
        var blocks = schematic.Get("Blocks") as Dictionary<string, object> ?? schematic;
        var palette = blocks.Get("Palette") as Dictionary<string, object>;
        var data = (blocks.Get("Data") ?? blocks.Get("BlockData")) as byte[];
        if (palette == null || data == null) throw new InvalidDataException("This is not a Sponge schematic (version 2 or 3).");
        int w = Size(schematic, "Width"), h = Size(schematic, "Height"), l = Size(schematic, "Length");
        var names = new string[palette.Count];
        foreach (var entry in palette)
        {
            var i = Convert.ToInt32(entry.Value);
            if (i < 0 || i >= names.Length) throw new InvalidDataException("The schematic palette is damaged.");
            names[i] = entry.Key;
        }
        var cells = new int[(long)w * h * l];
        int at = 0;
        for (int c = 0; c < cells.Length; c++)
        {
            int value = 0, shift = 0;
            while (true)
            {
                if (at >= data.Length) throw new InvalidDataException("The schematic block data is too short.");
                var b = data[at++]; value |= (b & 0x7F) << shift; shift += 7;
                if ((b & 0x80) == 0) break;
            }
            if (value >= names.Length) throw new InvalidDataException("The schematic block data is damaged.");
            cells[c] = value;
        }
        Write(reply, output, w, h, l, names, cells);
    }

    static int Size(Dictionary<string, object> schematic, string key) => schematic.Get(key) is short size ? (ushort)size : throw new InvalidDataException("The schematic has no " + key + ".");

    static void Region(Dictionary<string, object> request, Dictionary<string, object> reply, string output)
    {
        var dimension = (string)request["dimension"];
        if (!Dimensions.ContainsKey(dimension)) throw new InvalidDataException("Unknown dimension " + dimension + ".");
        var folder = Path.Combine((string)request["world"], Dimensions[dimension]);
        int[] min = ((ArrayList)request["min"]).Cast<object>().Select(Convert.ToInt32).ToArray(), max = ((ArrayList)request["max"]).Cast<object>().Select(Convert.ToInt32).ToArray();
        int w = max[0] - min[0], h = max[1] - min[1], l = max[2] - min[2];
        if (w < 1 || h < 1 || l < 1 || (long)w * h * l > 60000000L) throw new InvalidDataException("Choose an area between 1 and 60 million cells.");
        var names = new List<string> { "minecraft:air" };
        var index = new Dictionary<string, int> { { "minecraft:air", 0 } };
        var cells = new int[w * h * l];
        var regions = new Dictionary<string, byte[]>();
        for (int cz = min[2] >> 4; cz <= (max[2] - 1) >> 4; cz++)
            for (int cx = min[0] >> 4; cx <= (max[0] - 1) >> 4; cx++)
            {
                var file = Path.Combine(folder, "r." + (cx >> 5) + "." + (cz >> 5) + ".mca");
                if (!regions.ContainsKey(file)) regions[file] = File.Exists(file) ? File.ReadAllBytes(file) : null;
                var chunk = Chunk(regions[file], cx & 31, cz & 31);
                if (chunk == null) continue;
                foreach (Dictionary<string, object> section in (chunk.Get("sections") as IList) ?? new object[0])
                {
                    int sy = Convert.ToSByte(section.Get("Y"));
                    var states = section.Get("block_states") as Dictionary<string, object>;
                    var palette = states?.Get("palette") as IList;
                    if (palette == null || sy * 16 + 15 < min[1] || sy * 16 >= max[1]) continue;
                    var ids = palette.Cast<Dictionary<string, object>>().Select(p =>
                    {
                        var name = State(p);
                        if (!index.ContainsKey(name)) { index[name] = names.Count; names.Add(name); }
                        return index[name];
                    }).ToArray();
                    var data = states.Get("data") as long[];
                    int bits = Math.Max(4, (int)Math.Ceiling(Math.Log(ids.Length, 2))), perLong = 64 / bits;
                    for (int i = 0; i < 4096; i++)
                    {
                        int x = cx * 16 + (i & 15), y = sy * 16 + (i >> 8), z = cz * 16 + ((i >> 4) & 15);
                        if (x < min[0] || x >= max[0] || y < min[1] || y >= max[1] || z < min[2] || z >= max[2]) continue;
                        int p = data == null ? 0 : (int)((ulong)data[i / perLong] >> (i % perLong * bits) & ((1UL << bits) - 1));
                        if (p >= ids.Length) throw new InvalidDataException("A chunk section is damaged.");
                        cells[(x - min[0]) + (z - min[2]) * w + (y - min[1]) * w * l] = ids[p];
                    }
                }
            }
        Write(reply, output, w, h, l, names.ToArray(), cells);
    }

    static string State(Dictionary<string, object> entry)
    {
        var properties = entry.Get("Properties") as Dictionary<string, object>;
        var name = (string)entry["Name"];
        return properties == null || properties.Count == 0 ? name : name + "[" + string.Join(",", properties.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value)) + "]";
    }

    static Dictionary<string, object> Chunk(byte[] region, int x, int z)
    {
        if (region == null || region.Length < 8192) return null;
        int header = (x + z * 32) * 4, offset = (region[header] << 16 | region[header + 1] << 8 | region[header + 2]) * 4096;
        if (offset == 0) return null;
        if (offset + 5 > region.Length) throw new InvalidDataException("The region file is damaged.");
        int length = region[offset] << 24 | region[offset + 1] << 16 | region[offset + 2] << 8 | region[offset + 3];
        if (length < 1 || offset + 4 + length > region.Length) throw new InvalidDataException("The region file is damaged.");
        var body = new byte[length - 1];
        Array.Copy(region, offset + 5, body, 0, body.Length);
        switch (region[offset + 4])
        {
            case 1: return Nbt.Read(body);
            case 2: return Nbt.Read(Unpack(new DeflateStream(new MemoryStream(body, 2, body.Length - 2), CompressionMode.Decompress)));
            case 3: return Nbt.Read(body);
            default: throw new InvalidDataException("The region file uses an unknown compression.");
        }
    }

    static void Write(Dictionary<string, object> reply, string output, int w, int h, int l, string[] palette, int[] cells)
    {
        var blocks = output + ".blocks";
        using (var writer = new BinaryWriter(File.Create(blocks))) foreach (var c in cells) writer.Write(c);
        reply["width"] = w; reply["height"] = h; reply["length"] = l; reply["palette"] = palette; reply["blocks"] = blocks;
    }

    static object Get(this Dictionary<string, object> compound, string key) => compound.TryGetValue(key, out var value) ? value : null;

    internal static byte[] Unpack(Stream stream)
    {
        using (stream) using (var copy = new MemoryStream()) { stream.CopyTo(copy); return copy.ToArray(); }
    }
}

/// <summary>Reads big-endian NBT, gzip-compressed or not, into dictionaries, lists and arrays.</summary>
static class Nbt
{
    public static Dictionary<string, object> Read(byte[] data)
    {
        if (data.Length > 1 && data[0] == 0x1F && data[1] == 0x8B) data = Importer.Unpack(new GZipStream(new MemoryStream(data), CompressionMode.Decompress));
        var reader = new BinaryReader(new MemoryStream(data));
        if (reader.ReadByte() != 10) throw new InvalidDataException("The file is not NBT data.");
        Text(reader);
        return (Dictionary<string, object>)Tag(reader, 10);
    }

    static object Tag(BinaryReader r, int type)
    {
        switch (type)
        {
            case 1: return r.ReadSByte();
            case 2: return Big(r, 2, b => BitConverter.ToInt16(b, 0));
            case 3: return Big(r, 4, b => BitConverter.ToInt32(b, 0));
            case 4: return Big(r, 8, b => BitConverter.ToInt64(b, 0));
            case 5: return Big(r, 4, b => BitConverter.ToSingle(b, 0));
            case 6: return Big(r, 8, b => BitConverter.ToDouble(b, 0));
            case 7: return r.ReadBytes(Count(r));
            case 8: return Text(r);
            case 9: { var item = r.ReadByte(); var list = new ArrayList(); for (int n = Count(r), i = 0; i < n; i++) list.Add(Tag(r, item)); return list; }
            case 10: { var c = new Dictionary<string, object>(); for (int t; (t = r.ReadByte()) != 0;) { var name = Text(r); c[name] = Tag(r, t); } return c; }
            case 11: return Enumerable.Range(0, Count(r)).Select(i => (int)Tag(r, 3)).ToArray();
            case 12: return Enumerable.Range(0, Count(r)).Select(i => (long)Tag(r, 4)).ToArray();
            default: throw new InvalidDataException("The NBT data is damaged.");
        }
    }

    static int Count(BinaryReader r) { var n = (int)Tag(r, 3); if (n < 0 || n > r.BaseStream.Length) throw new InvalidDataException("The NBT data is damaged."); return n; }

    static string Text(BinaryReader r) => Encoding.UTF8.GetString(r.ReadBytes((ushort)(short)Tag(r, 2)));

    static T Big<T>(BinaryReader r, int size, Func<byte[], T> read)
    {
        var b = r.ReadBytes(size);
        if (b.Length < size) throw new EndOfStreamException("The NBT data ends too early.");
        if (BitConverter.IsLittleEndian) Array.Reverse(b);
        return read(b);
    }
}
