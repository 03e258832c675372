/*
 * Connects the replacement-texture archive, builds one match per palette entry, and offers dialogs
 * to review matches and pick a replacement, which is stored in the build's state under the full
 * palette string. Update settings come from a file beside the program and a preferences file in
 * the data folder; checks run on a worker task, and checkingUpdate keeps them from overlapping.
 * After a choice or a new archive, Match and RefreshAll bring the plan and 3D view up to date.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

internal partial class Desk{
/// <summary>
/// The file dialog starts at the default archive's folder and name.
/// </summary>
internal void ConnectHytaleAssets(){using(var d=new OpenFileDialog{Title="Connect Hytale textures",Filter="Hytale assets (Assets.zip)|*.zip",InitialDirectory=Path.GetDirectoryName(HytaleAssetSetup.DefaultArchive),FileName=Path.GetFileName(HytaleAssetSetup.DefaultArchive)})if(d.ShowDialog(this)==DialogResult.OK)ConnectHytaleAssets(d.FileName);}
/// <summary>
/// An archive without the expected item and texture folders is refused before loading; the matches
/// are rebuilt so the open build uses the new blocks.
/// </summary>
internal void ConnectHytaleAssets(string path){if(!HytaleAssetSetup.IsGameArchive(path))throw new InvalidDataException("This is not Hytale's Assets.zip: it needs item definitions under Server/Item/Items/ and textures under Common/.");HytaleAssets.Load(path);Match();RefreshAll();status.Text=HytaleAssets.Blocks.Count.ToString("N0")+" Hytale blocks connected.";}
/// <summary>
/// One match per palette entry, all null while no textures are connected.
/// </summary>
void Match(){string id=null;hytaleMatches=build==null?new HytaleMatch[0]:build.Palette.Select(p=>HytaleAssets.Blocks.Count==0?null:HytaleAssets.Match(p,state.Choices.TryGetValue(p,out id)?id:null)).ToArray();}
void ShowHytaleMatches(){using(var form=new StudioDialog{Text="Hytale matches",ClientSize=new Size(720,580)}){var matches=new HytaleMatchList{desk=this,list=new StudioListBox{DrawMode=DrawMode.OwnerDrawFixed,ItemHeight=82,BackColor=StudioTheme.Card,ForeColor=StudioTheme.Text,BorderStyle=BorderStyle.None,IntegralHeight=false},detail=new Label{Bounds=new Rectangle(16,470,688,50),ForeColor=StudioTheme.Muted}};var host=new StudioListHost(matches.list){Dock=DockStyle.None,Bounds=new Rectangle(16,16,688,440)};
// The list holds solid palette indices, not strings; the earlier selection is kept, with -1
// becoming 0, and an empty list ends at -1.
matches.populate=()=>{int keep=matches.list.SelectedIndex;matches.list.Items.Clear();matches.list.Items.AddRange(Enumerable.Range(0,build.Palette.Length).Where(build.Solid).Cast<object>().ToArray());matches.list.SelectedIndex=Math.Min(Math.Max(0,keep),matches.list.Items.Count-1);};matches.list.DrawItem+=matches.DrawMatch;matches.list.SelectedIndexChanged+=matches.ShowMatchDetail;matches.list.DoubleClick+=(s,e)=>Guard(()=>matches.ChooseMatch(s,e));
// The first fill happens after the draw and selection handlers are attached, so the first item is
// drawn and described.
form.Controls.AddRange(new Control[]{host,matches.detail});AddButton(form,"Choose replacement",16,530,200,(s,e)=>Guard(()=>matches.ChooseMatch(s,e)));AddButton(form,"Close",604,530,100,(s,e)=>form.Close());matches.populate();form.ShowDialog(this);}}
/// <summary>
/// Lists every Hytale block, the most fitting first, rated as a candidate for the palette entry;
/// the chosen one is saved for this build.
/// </summary>
internal void ChooseHytaleBlock(int index){if(HytaleAssets.Blocks.Count==0)throw new InvalidOperationException("Connect Hytale textures first.");string source=build.Palette[index];HytaleMatch automatic=HytaleAssets.Match(source,null);var rated=HytaleAssets.Blocks.Select(block=>new{block,rating=MatchConfidence.Candidate(source,block,automatic)}).OrderBy(c=>c.block==automatic.Block?0:1).ThenBy(c=>c.rating.Priority).ThenBy(c=>c.block.Name).ToList();
// List rows follow the rated order exactly, so the selected row index also indexes rated.
using(var form=new StudioDialog{Text="Choose a replacement for "+LabelFor(groups[index]),ClientSize=new Size(560,460)}){var list=new ListBox{Bounds=new Rectangle(16,16,528,380),BackColor=StudioTheme.Card,ForeColor=StudioTheme.Text,BorderStyle=BorderStyle.None};list.Items.AddRange(rated.Select(c=>c.block.Name+"  ·  "+c.rating.Label).ToArray());list.SelectedIndex=0;list.DoubleClick+=(s,e)=>form.DialogResult=DialogResult.OK;form.Controls.Add(list);form.AcceptButton=AddButton(form,"Choose",334,410,100,null);form.AcceptButton.DialogResult=DialogResult.OK;form.CancelButton=AddButton(form,"Cancel",444,410,100,null);form.CancelButton.DialogResult=DialogResult.Cancel;
// The choice is keyed by the full palette string, state included, so each variant of a block can
// have its own replacement; Save writes it and Match applies it.
if(form.ShowDialog(this)!=DialogResult.OK||list.SelectedIndex<0)return;state.Choices[source]=rated[list.SelectedIndex].block.Id;}Save();Match();RefreshAll();}
static string PreferencesFile=>Path.Combine(DataFolder,"update-preferences.json");
/// <summary>
/// Without update-source.json beside the program the address is empty; without a preferences file
/// the defaults are used.
/// </summary>
internal void LoadUpdateSettings(){string source=Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"update-source.json");updateAddress=File.Exists(source)?json.Deserialize<UpdateSource>(File.ReadAllText(source)).manifestUrl:"";updatePreferences=File.Exists(PreferencesFile)?json.Deserialize<UpdatePreferences>(File.ReadAllText(PreferencesFile)):new UpdatePreferences();}
internal void SaveUpdatePreferences(){Directory.CreateDirectory(DataFolder);File.WriteAllText(PreferencesFile,json.Serialize(updatePreferences));}
/// <summary>
/// A second call while a check runs is ignored; the fetch runs on a worker task and Finished
/// continues after it.
/// </summary>
internal void CheckUpdates(bool manual){if(checkingUpdate)return;checkingUpdate=true;var check=new UpdateCheck{address=updateAddress,desk=this,manual=manual};Task.Run(new Func<ReleaseInfo>(check.Fetch)).ContinueWith(check.Finished);}
internal void ShowUpdates(){using(var dialog=new StudioDialog{Text="Updates",ClientSize=new Size(500,420)}){var updates=new UpdateDialog{dialog=dialog,desk=this};AddLabel(dialog,"Desk version 1.5.2",16,16,468,26);AddLabel(dialog,updateMessage??"Check whether a newer version is ready.",16,46,468,26).ForeColor=StudioTheme.Muted;
// The notes box stays empty until a check has found a release.
dialog.Controls.Add(new TextBox{Multiline=true,ReadOnly=true,ScrollBars=ScrollBars.Vertical,Bounds=new Rectangle(16,80,468,220),BackColor=StudioTheme.Canvas,ForeColor=StudioTheme.Text,Text=availableRelease==null?"":"Version "+availableRelease.version+Environment.NewLine+Environment.NewLine+availableRelease.releaseNotes});var automatic=AddToggle(dialog,"Check for updates at startup",16,312,updatePreferences.CheckOnStartup);automatic.CheckedChanged+=new UpdateToggle{dialog=updates,automatic=automatic}.Toggled;
// Download is only shown when a newer release is known.
AddButton(dialog,"Check again",16,364,130,updates.CheckAgain);AddButton(dialog,"Download",156,364,130,updates.OpenDownload).Visible=availableRelease!=null;AddButton(dialog,"Close",384,364,100,(s,e)=>dialog.Close());dialog.ShowDialog(this);}}
}
