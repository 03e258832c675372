using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web.Script.Serialization;

class HytaleBlock { public string Id,Name,Icon,Texture,SideTexture,StandInSource; public bool EmitsLight; public override string ToString(){return Name;} }

class HytaleMatch { public HytaleBlock Block; public string Reason; public bool NeedsReview,UserChosen; }

/// <summary>
/// The blocks of the connected Assets.zip, read from its item JSONs, with their images read from
/// the archive when asked for.
/// </summary>
static class HytaleAssets {
  public static List<HytaleBlock> Blocks=new List<HytaleBlock>();
  static string archive;
  static readonly string[] Categories={"stairs","slab","trapdoor","door","gate","fence","wall","pane","button","plate","bed"};
  static readonly string[] LitWords={"torch","lantern","glowstone","lamp","campfire","fire","lava","shroomlight","end_rod","beacon","froglight","candle","magma"};

  /// <summary>
  /// Only items with a BlockType are blocks. Id is the file name, Name the Id with underscores as
  /// spaces; Icon and the first BlockType texture are paths under Common/.
  /// </summary>
  public static void Load(string zipPath){
    var blocks=new List<HytaleBlock>();var json=new JavaScriptSerializer();
    using(ZipArchive a=ZipFile.OpenRead(zipPath))foreach(ZipArchiveEntry e in a.Entries.Where(e=>e.FullName.StartsWith("Server/Item/Items/")&&e.FullName.EndsWith(".json"))){
      Dictionary<string,object> item;using(var r=new StreamReader(e.Open()))item=json.Deserialize<Dictionary<string,object>>(r.ReadToEnd());
      var type=item!=null&&item.ContainsKey("BlockType")?item["BlockType"] as Dictionary<string,object>:null;if(type==null)continue;
      string id=Path.GetFileNameWithoutExtension(e.Name);var textures=(type.ContainsKey("Textures")?type["Textures"] as ArrayList:null)?.OfType<Dictionary<string,object>>().FirstOrDefault();
      blocks.Add(new HytaleBlock{Id=id,Name=id.Replace('_',' '),EmitsLight=type.ContainsKey("Light"),Icon=item.ContainsKey("Icon")?item["Icon"] as string:null,Texture=textures?.Values.OfType<string>().FirstOrDefault(),SideTexture=textures!=null&&textures.ContainsKey("Sides")?textures["Sides"] as string:null});}
    archive=zipPath;Blocks=blocks;
  }
  public static Bitmap IconFor(HytaleBlock block)=>Read(block.Icon);
  /// <summary>
  /// The block's texture (its side texture when side is set and it has one), enlarged scale times
  /// with nearest-neighbour sampling.
  /// </summary>
  public static Bitmap ImageFor(HytaleBlock block,int scale,bool side){
    using(Bitmap texture=Read(side&&block.SideTexture!=null?block.SideTexture:block.Texture)){if(texture==null)return null;var image=new Bitmap(texture.Width*scale,texture.Height*scale);using(Graphics g=Graphics.FromImage(image)){g.InterpolationMode=InterpolationMode.NearestNeighbor;g.PixelOffsetMode=PixelOffsetMode.Half;g.DrawImage(texture,new Rectangle(0,0,image.Width,image.Height));}return image;}
  }
  static Bitmap Read(string path){
    if(path==null||archive==null)return null;
    try{using(ZipArchive a=ZipFile.OpenRead(archive)){ZipArchiveEntry e=a.GetEntry("Common/"+path.TrimStart('/'));if(e==null)return null;using(Stream s=e.Open())using(var copy=new MemoryStream()){s.CopyTo(copy);copy.Position=0;using(var image=Image.FromStream(copy))return new Bitmap(image);}}}catch(InvalidDataException){return null;}catch(ArgumentException){return null;}
  }
  static string[] Words(string name)=>name.Split('[')[0].Replace("minecraft:","").ToLowerInvariant().Split(new[]{'_',' ',':'},StringSplitOptions.RemoveEmptyEntries).Select(w=>w.Length>3&&w.EndsWith("s")&&!w.EndsWith("ss")?w.Substring(0,w.Length-1):w).ToArray();
  static string Category(string[] words)=>Categories.FirstOrDefault(c=>words.Contains(c=="stairs"?"stair":c))??"";
  /// <summary>
  /// The object type of a source block: a known BlockShape kind, else its name's type word, else
  /// "" for a plain solid block.
  /// </summary>
  public static string SourceCategory(string state){string kind=BlockShape.Read(state).Kind;return Categories.Contains(kind)?kind:Category(Words(state));}
  public static string TargetCategory(HytaleBlock block)=>Category(Words(block.Id));
  public static bool Compatible(string source,HytaleBlock block)=>SourceCategory(source)==TargetCategory(block);
  public static bool SourceLit(string state){string name=state.Split('[')[0];return LitWords.Any(name.Contains);}
  /// <summary>
  /// A saved choice wins. Otherwise the compatible block sharing most name words is picked; it
  /// needs review unless it holds every word of the source.
  /// </summary>
  public static HytaleMatch Match(string source,string chosenId){
    HytaleBlock chosen=chosenId==null?null:Blocks.FirstOrDefault(b=>b.Id==chosenId);
    if(chosen!=null)return new HytaleMatch{Block=chosen,UserChosen=true,Reason="Saved for this build."};
    string[] words=Words(source);string category=SourceCategory(source);
    var best=Blocks.Where(b=>TargetCategory(b)==category).Select(b=>new{Block=b,Shared=Words(b.Id).Intersect(words).ToArray()}).Where(c=>c.Shared.Length>0).OrderByDescending(c=>c.Shared.Length).ThenBy(c=>Words(c.Block.Id).Length).FirstOrDefault();
    if(best==null)return new HytaleMatch{Reason="No Hytale block of the same type shares a word of its name."};
    bool all=words.All(best.Shared.Contains);
    return new HytaleMatch{Block=best.Block,NeedsReview=!all,Reason=all?"Every word of the name matches.":"Shares “"+string.Join(" ",best.Shared)+"” with the source name."};
  }
}
