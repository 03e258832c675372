/*
 * Finds the default game asset archive in roaming application data and tests whether a zip file
 * resembles it.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Web.Script.Serialization;

static class HytaleAssetSetup {
  public static string DefaultArchive{get{return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),"Hytale","install","release","package","game","latest","Assets.zip");}}
  public static bool IsGameArchive(string path){
    // Requires both an item JSON and a PNG in those folders. Any error while opening or reading
    // returns false.
    try{using(ZipArchive a=ZipFile.OpenRead(path))return a.Entries.Any(e=>e.FullName.StartsWith("Server/Item/Items/")&&e.FullName.EndsWith(".json"))&&a.Entries.Any(e=>e.FullName.StartsWith("Common/")&&e.FullName.EndsWith(".png"));}catch{return false;}
  }
}
