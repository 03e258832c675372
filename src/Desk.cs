/*
 * Holds the main window: it builds every control, runs the external importer and turns its reply
 * into the open build, keeps per-build progress on disk with undo and redo, and routes layer,
 * section, mode and tool changes through one refresh. Opening goes Open, then Import (and
 * PickRegion for a world), then LoadBuild, which resets the view state and calls SetLayer,
 * FillSections and a background minimap render. Done marks live in checkedBlocks; Save and
 * UndoRedo keep savedDone as the last written copy, so the undo and redo stacks hold whole sets of
 * done cells. Most user actions are wrapped in Guard, so a thrown exception becomes a warning box
 * rather than a crash.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;

/// <summary>
/// Runs the desk as the application's single window on an STA thread, which Windows Forms dialogs
/// need.
/// </summary>
static class Program{[STAThread]static void Main(){Application.Run(new Desk());}}

internal partial class Desk : Form{
private sealed partial class HytaleMatchList{public Desk desk;public StudioListBox list;public Label detail;public Action populate;}
/// <summary>
/// When set, the start guide is not shown on the first Shown event.
/// </summary>
internal static bool Testing;
/// <summary>
/// MaxJsonLength is raised to its top value so large state files and importer replies are not
/// rejected by the serializer's default size limit.
/// </summary>
internal readonly JavaScriptSerializer json=new JavaScriptSerializer{MaxJsonLength=int.MaxValue};
/// <summary>
/// checkedBlocks holds the cell indices marked done; savedDone is the copy last written to disk,
/// and each undo or redo entry is a whole earlier set rather than a single change.
/// </summary>
internal Build build;internal BuildState state=new BuildState();internal HashSet<int> checkedBlocks=new HashSet<int>();HashSet<int> savedDone=new HashSet<int>();readonly Stack<HashSet<int>> undoSteps=new Stack<HashSet<int>>(),redoSteps=new Stack<HashSet<int>>();string stateFile;
/// <summary>
/// Y is the shown layer and rotation counts quarter turns, 0 to 3; groups, colors and shapes are
/// indexed by palette entry, and groups points into groupNames, which has one entry per distinct
/// block name.
/// </summary>
internal int Y,rotation;int solidCount;internal int[] groups;string[] groupNames;Color[] colors;BlockShape[] shapes;
/// <summary>
/// toolBusy stays true while a background selection runs, so ClickPlan ignores tool clicks until it
/// ends; listingSections keeps the section box's change handler from calling SetSection while the
/// list is being filled.
/// </summary>
internal HashSet<int> toolSelection=new HashSet<int>();internal bool toolBusy;internal BuildSection section;internal string tool;Point? toolAnchor;internal int[] focus;bool listingSections;
internal HytaleMatch[] hytaleMatches=new HytaleMatch[0];
/// <summary>
/// cutAxis indexes x, y, z; with the cut on, Update3D hides blocks whose coordinate on that axis is
/// above cutPosition-1, or below it when cutReverse is set.
/// </summary>
internal bool cutEnabled,cutReverse;internal int cutAxis,cutPosition;internal HashSet<int> previewPalette;internal Build shownBuild;
internal string updateAddress,updateMessage;internal UpdatePreferences updatePreferences;internal ReleaseInfo availableRelease;internal bool checkingUpdate;
internal StudioTopBar accessBar;internal StudioIconButton quickView;internal StudioButton updateNotice;internal PictureBox view;internal FlyView fly;internal StudioComboBox mode,sections;internal Panel minimap;internal Bitmap minimapImage;internal int minimapRequest;internal StudioSlider verticalLayer;internal StudioNumber layer;internal TextBox search;internal Label status,title,summaryText;StudioIconButton[] modeButtons;
static string DataFolder=>Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),"CitadelDesk");
/// <summary>
/// KeyPreview lets the form receive Ctrl+Z and Ctrl+Y before the focused control does.
/// </summary>
public Desk(){Text="Desk";Font=new Font("Segoe UI",10f);BackColor=StudioTheme.Canvas;ForeColor=StudioTheme.Text;ClientSize=new Size(1280,820);MinimumSize=new Size(1000,640);KeyPreview=true;
// Plan clicks go through Guard, so a failing tool or save shows a message instead of ending the
// program.
view=new PictureBox{Dock=DockStyle.Fill,BackColor=StudioTheme.Canvas};view.Paint+=PaintPlan;view.MouseClick+=(s,e)=>Guard(()=>ClickPlan(e.Location));view.Resize+=(s,e)=>view.Invalidate();
fly=new FlyView{Dock=DockStyle.Fill,Visible=false};
var right=new Panel{Dock=DockStyle.Right,Width=180,BackColor=StudioTheme.Card};minimap=new Panel{Bounds=new Rectangle(10,0,160,146)};minimap.Paint+=(s,e)=>{if(minimapImage!=null)e.Graphics.DrawImage(minimapImage,0,0);};verticalLayer=new StudioSlider{Vertical=true,Maximum=0,AccessibleName="Layer"};verticalLayer.ValueChanged+=(s,e)=>SetLayer(verticalLayer.Value);var down=new StudioButton{Text="One layer down",Size=new Size(140,36)};down.Click+=(s,e)=>SetLayer(Y-1);right.Controls.AddRange(new Control[]{minimap,verticalLayer,down});
status=new Label{Dock=DockStyle.Bottom,Height=30,Padding=new Padding(12,6,0,0),BackColor=StudioTheme.Card,ForeColor=StudioTheme.Muted,Text="Open a build to begin."};
// Typing in the search box only repaints the plan; PaintPlan reads the text and fades blocks whose
// label does not contain it.
var filter=new Panel{Dock=DockStyle.Top,Height=46};search=new TextBox{Location=new Point(16,10),BackColor=StudioTheme.Card,ForeColor=StudioTheme.Text,BorderStyle=BorderStyle.FixedSingle,AccessibleName="Find block"};search.TextChanged+=(s,e)=>view.Invalidate();var clear=new StudioButton{Text="Clear",Size=new Size(70,30),Top=8};clear.Click+=(s,e)=>search.Clear();filter.Controls.AddRange(new Control[]{search,clear});filter.Resize+=new FilterLayout{filter=filter,clear=clear,desk=this}.Resize;
var summary=new Panel{Dock=DockStyle.Top,Height=60,BackColor=StudioTheme.Card};var controls=new FlowLayoutPanel{Location=new Point(12,8),Height=48,WrapContents=false};
// The item order fixes the meaning of SelectedIndex used everywhere else: 0 Layer, 1 Through, 2
// Plan, 3 the 3D view.
mode=new StudioComboBox{DropDownStyle=ComboBoxStyle.DropDownList,Width=150,Top=16,Anchor=AnchorStyles.Top|AnchorStyles.Right,BackColor=StudioTheme.Card,ForeColor=StudioTheme.Text,FlatStyle=FlatStyle.Flat};mode.Items.AddRange(new object[]{"Layer","Through","Plan","3D"});mode.SelectedIndexChanged+=(s,e)=>ModeChanged();
modeButtons=new[]{"layers","through","plan","cube"}.Select((glyph,i)=>{var button=new StudioIconButton{Glyph=glyph,AccessibleName=mode.Items[i]+" view"};button.Click+=new ModeChoice{chosen=i,desk=this}.Choose;return button;}).ToArray();controls.Controls.AddRange(modeButtons);
// Item 0 of the section box is a plain string, so the as-cast gives null there and SetSection
// shows the whole build.
layer=new StudioNumber{Width=90,Height=44,Maximum=0};layer.ValueChanged+=(s,e)=>SetLayer((int)layer.Value);sections=new StudioComboBox{DropDownStyle=ComboBoxStyle.DropDownList,Width=190,Margin=new Padding(8,10,8,0),BackColor=StudioTheme.Card,ForeColor=StudioTheme.Text,FlatStyle=FlatStyle.Flat,AccessibleName="Section"};sections.SelectedIndexChanged+=(s,e)=>{if(!listingSections)SetSection(sections.SelectedItem as BuildSection);};
// Rotation cycles 0, 1, 2, 3 and back to 0; only a repaint is needed because PaintPlan turns each
// cell at draw time.
var rotate=new StudioIconButton{Glyph="rotate",AccessibleName="Rotate the plan"};rotate.Click+=(s,e)=>{rotation=(rotation+1)%4;view.Invalidate();};var measure=new StudioIconButton{Glyph="measure",AccessibleName="Measure"};measure.Click+=(s,e)=>ChooseTool("measure","Click the first block to measure from.");var tools=new StudioIconButton{Glyph="tools",AccessibleName="Tools"};tools.Click+=new GuardedClick{desk=this,action=ShowTools}.Click;summaryText=new Label{AutoSize=true,Margin=new Padding(8,14,0,0),ForeColor=StudioTheme.Muted};
controls.Controls.AddRange(new Control[]{layer,sections,rotate,measure,tools,summaryText});summary.Controls.AddRange(new Control[]{controls,mode});mode.Left=summary.Width-162;
var side=new SidebarLayout{right=right,down=down,summary=summary,controls=controls,desk=this};right.Resize+=side.RightResized;summary.Resize+=side.SummaryResized;
var header=new Panel{Dock=DockStyle.Top,Height=50};title=new Label{AutoSize=true,Location=new Point(16,12),Font=new Font("Segoe UI",14f),Text="No build open"};updateNotice=new StudioButton{Primary=true,Visible=false,Size=new Size(160,34),Top=8};updateNotice.Click+=(s,e)=>ShowUpdates();header.Controls.AddRange(new Control[]{title,updateNotice});header.Resize+=new HeaderLayout{desk=this,header=header}.PlaceNotice;
var top=new Panel{Dock=DockStyle.Top,Height=56,BackColor=StudioTheme.Card};accessBar=new StudioTopBar{Dock=DockStyle.None,Location=new Point(12,8),Height=40};foreach(var item in new[]{new{Text="Open",Hint="Open a .schem file or a world's level.dat",Run=new Action(Open)},new{Text="Tools",Hint="Selections, sections, bookmarks, progress and views",Run=new Action(ShowTools)},new{Text="Hytale textures",Hint="Connect Hytale's Assets.zip to see replacement blocks",Run=new Action(ConnectHytaleAssets)},new{Text="Updates",Hint="Version, release notes and update checks",Run=new Action(ShowUpdates)}}){var menu=new ToolStripMenuItem(item.Text){ToolTipText=item.Hint};menu.Click+=new GuardedClick{desk=this,action=item.Run}.Click;accessBar.Items.Add(menu);}
// The quick button switches between Layer and 3D; from Through or Plan it also goes to 3D.
quickView=new StudioIconButton{Glyph="cube",AccessibleName="3D view on or off"};quickView.Click+=(s,e)=>mode.SelectedIndex=mode.SelectedIndex==3?0:3;top.Controls.AddRange(new Control[]{accessBar,quickView});var topLayout=new TopLayout{desk=this,top=top};topLayout.layout=topLayout.Arrange;top.Resize+=topLayout.Resized;
// Docked controls are laid out from the end of the collection, so top, header, summary and the
// rest take their edges first and the fill views get what is left; setting the mode here raises
// ModeChanged once for the initial state.
Controls.AddRange(new Control[]{view,fly,right,status,filter,summary,header,top});mode.SelectedIndex=0;
KeyDown+=UndoKeys;
// The startup update check waits four seconds after the window is created; the Closed handler is
// tied to the form so the timer can be dealt with when the window closes.
LoadUpdateSettings();var startup=new StartupCheck{delay=new Timer{Interval=4000},desk=this};startup.delay.Tick+=startup.Tick;FormClosed+=startup.Closed;startup.delay.Start();
Shown+=(s,e)=>{if(build==null&&!Testing)ShowStartGuide();};}
/// <summary>
/// SuppressKeyPress stops the focused control from also handling the shortcut, for example a text
/// box undoing its own typing.
/// </summary>
internal void UndoKeys(object s,KeyEventArgs e){if(e.Control&&(e.KeyCode==Keys.Z||e.KeyCode==Keys.Y)){Guard(new UndoKey{e=e,desk=this}.Run);e.SuppressKeyPress=true;}}
internal void Guard(Action action){try{action();}catch(Exception e){MessageBox.Show(this,e.Message,"Desk",MessageBoxButtons.OK,MessageBoxIcon.Warning);}}
/// <summary>
/// A null click handler is used for dialog buttons that only set a DialogResult.
/// </summary>
static StudioButton AddButton(Control parent,string text,int x,int y,int width,EventHandler click){var button=new StudioButton{Text=text,Bounds=new Rectangle(x,y,width,36)};if(click!=null)button.Click+=click;parent.Controls.Add(button);return button;}
/// <summary>
/// A switch with its caption beside it; a click on the caption flips the switch too.
/// </summary>
static StudioToggle AddToggle(Control parent,string caption,int x,int y,bool on){var toggle=new StudioToggle{Bounds=new Rectangle(x,y,44,30),Checked=on};var label=AddLabel(parent,caption,x+52,y+5,260,24);label.AutoSize=true;label.Cursor=Cursors.Hand;label.Click+=new CheckToggle{control=toggle}.Toggle;parent.Controls.Add(toggle);return toggle;}
static Label AddLabel(Control parent,string text,int x,int y,int width,int height){var label=new Label{Text=text,Bounds=new Rectangle(x,y,width,height),ForeColor=StudioTheme.Text};parent.Controls.Add(label);return label;}
/// <summary>
/// Cancelling the file dialog does nothing; the chosen path goes to Open(string).
/// </summary>
internal void Open(){using(var d=new OpenFileDialog{Title="Open a build",Filter="Builds (*.schem, level.dat)|*.schem;level.dat|All files|*.*"})if(d.ShowDialog(this)==DialogResult.OK)Open(d.FileName);}
/// <summary>
/// Runs the importer; a level.dat answers with its worlds, so a region is chosen and the importer
/// runs again. Files the importer writes live in a temporary folder that is removed afterwards.
/// </summary>
internal void Open(string path){var request=new ImportRequest{request=new Dictionary<string,object>{{"path",Path.GetFullPath(path)}}};string folder=Path.Combine(Path.GetTempPath(),"desk-"+Guid.NewGuid().ToString("N"));Directory.CreateDirectory(folder);try{ImportReply reply=Import(request,folder);if(reply!=null&&reply.worlds!=null)reply=PickRegion(request,reply.worlds)?Import(request,folder):null;if(reply!=null)LoadBuild(reply,request);}finally{Directory.Delete(folder,true);}}
/// <summary>
/// The request is handed over as request.json, and any reply.json left from an earlier run in the
/// same folder is deleted so a stale reply is not read as the new one.
/// </summary>
ImportReply Import(ImportRequest request,string folder){string input=Path.Combine(folder,"request.json");File.WriteAllText(input,json.Serialize(request.request));var run=new ImportRun{output=Path.Combine(folder,"reply.json"),desk=this};if(File.Exists(run.output))File.Delete(run.output);
// Importer.exe is started beside the program with the request and reply paths as two quoted
// arguments; the modal dialog blocks here while a 100 ms timer watches the run, and closing the
// dialog, by Cancel or otherwise, goes through the importer's Closing handler.
using(Process process=Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"Importer.exe"),"\""+input+"\" \""+run.output+"\""){UseShellExecute=false,CreateNoWindow=true}))using(var form=new StudioDialog{Text="Importing",ClientSize=new Size(380,130)})using(var timer=new Timer{Interval=100}){var window=new ImportWindow{run=run,form=form};var importer=new ImportProcess{run=run,process=process};var watch=new ImportWatch{importer=importer,window=window,run=run,timer=timer};AddLabel(form,"Reading the build…",20,20,340,30);AddButton(form,"Cancel",260,76,100,window.CloseForm);form.FormClosing+=importer.Closing;timer.Tick+=watch.Tick;timer.Start();form.ShowDialog(this);}
// A cancelled run gives null, so Open loads nothing; a failure recorded by the watchers is
// rethrown on the UI thread for Guard to show.
if(run.cancelled)return null;if(run.failure!=null)throw run.failure;return run.result;}
/// <summary>
/// The six number boxes are From x, y, z then To x, y, z, placed three to a row; their defaults
/// come out as 0, 0, 0 and 15, 63, 15.
/// </summary>
bool PickRegion(ImportRequest request,ImportWorld[] worlds){using(var form=new StudioDialog{Text="Choose a region",ClientSize=new Size(520,290)}){var picker=new RegionPicker{dialog=new RegionForm{form=form},request=request,world=new StudioComboBox{DropDownStyle=ComboBoxStyle.DropDownList,Bounds=new Rectangle(130,16,370,30)},dim=new StudioComboBox{DropDownStyle=ComboBoxStyle.DropDownList,Bounds=new Rectangle(130,56,370,30)},numbers=Enumerable.Range(0,6).Select(i=>new NumericUpDown{Minimum=-30000000,Maximum=30000000,Value=i<3?0:i==4?63:15,Bounds=new Rectangle(130+i%3*125,100+i/3*44,115,30)}).ToArray()};
// WorldChanged is attached before the first world is selected, so it also runs for that initial
// selection.
AddLabel(form,"World",16,20,110,24);AddLabel(form,"Dimension",16,60,110,24);AddLabel(form,"From x, y, z",16,104,110,24);AddLabel(form,"To x, y, z",16,148,110,24);form.Controls.AddRange(new Control[]{picker.world,picker.dim});form.Controls.AddRange(picker.numbers);picker.world.SelectedIndexChanged+=picker.WorldChanged;picker.world.Items.AddRange(worlds);picker.world.SelectedIndex=0;
// Only an OK result lets Open run the importer a second time with the updated request.
AddButton(form,"Import",290,236,100,picker.Confirm);form.CancelButton=AddButton(form,"Cancel",400,236,100,null);form.CancelButton.DialogResult=DialogResult.Cancel;return form.ShowDialog(this)==DialogResult.OK;}}
/// <summary>
/// Takes the importer's reply as the open build and restores what was saved for the same file
/// and region.
/// </summary>
void LoadBuild(ImportReply reply,ImportRequest request){byte[] data=File.ReadAllBytes(reply.blocks);if(data.Length!=(long)reply.width*reply.height*reply.length*4)throw new InvalidDataException("Invalid importer response.");var cells=new int[data.Length/4];Buffer.BlockCopy(data,0,cells,0,data.Length);
// The (long) cast keeps the size check from overflowing for very large builds, and BlockCopy reads
// each four bytes as one int in machine byte order. Palette names drop the bracketed state: for
// oak_stairs[facing=north], oak_stairs[facing=east] and stone, groupNames is oak_stairs, stone and
// groups is 0, 0, 1.
build=new Build{W=reply.width,H=reply.height,L=reply.length,Palette=reply.palette,Data=cells};string[] names=build.Palette.Select(p=>p.Split('[')[0]).ToArray();groupNames=names.Distinct().ToArray();groups=names.Select(n=>Array.IndexOf(groupNames,n)).ToArray();colors=names.Select(ColorFor).ToArray();shapes=build.Palette.Select(BlockShape.Read).ToArray();solidCount=cells.Count(build.Solid);
// The state file name joins the build's file name with the first 16 hex digits of an MD5 hash of
// the serialized request, so the same file opened with another world, dimension or region gets its
// own state, for example castle-<16 digits>.json.
string path=(string)request.request["path"];string key;using(var md5=MD5.Create())key=BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(json.Serialize(request.request)))).Replace("-","").Substring(0,16);stateFile=Path.Combine(DataFolder,Path.GetFileNameWithoutExtension(path)+"-"+key+".json");
// Sections that no longer fit this build and done indices outside its cells are dropped; the undo
// and redo stacks are cleared so they never carry sets from another build.
state=File.Exists(stateFile)?json.Deserialize<BuildState>(File.ReadAllText(stateFile)):new BuildState();state.Sections.RemoveAll(s=>!s.Valid(build));checkedBlocks=new HashSet<int>(state.Done.Where(i=>i>=0&&i<cells.Length));savedDone=new HashSet<int>(checkedBlocks);undoSteps.Clear();redoSteps.Clear();
// Match has to come after state is loaded, because it reads the saved replacement choices.
title.Text=request.request.ContainsKey("world")?Path.GetFileName((string)request.request["world"])+" · "+request.request["dimension"]:Path.GetFileName(path);section=null;toolSelection=new HashSet<int>();tool=null;toolAnchor=null;focus=null;shownBuild=null;previewPalette=null;Match();
// Y is set to -1 so SetLayer(0) always sees a change and refreshes; each minimap render is
// numbered with the next value of minimapRequest.
Y=-1;verticalLayer.Maximum=build.H-1;layer.Maximum=build.H-1;SetLayer(0);FillSections();var render=new MinimapRender{source=build,palette=colors,token=++minimapRequest,desk=this};Task.Run(new Func<Bitmap>(render.Render)).ContinueWith(render.Finished);status.Text="Click a block to mark it done. Ctrl+Z undoes, Ctrl+Y redoes.";}
/// <summary>
/// A steady colour per block name, from a hash of the name.
/// </summary>
static Color ColorFor(string name){uint h=2166136261;foreach(char c in name)h=(h^c)*16777619;double hue=h%360/60.0,s=0.25+(h>>9)%25/100.0,v=0.5+(h>>17)%30/100.0,f=hue-Math.Floor(hue);int p=(int)(255*v*(1-s)),q=(int)(255*v*(1-s*f)),t=(int)(255*v*(1-s*(1-f))),m=(int)(255*v);switch((int)hue){case 0:return Color.FromArgb(m,t,p);case 1:return Color.FromArgb(q,m,p);case 2:return Color.FromArgb(p,m,t);case 3:return Color.FromArgb(p,q,m);case 4:return Color.FromArgb(t,p,m);default:return Color.FromArgb(m,p,q);}}
/// <summary>
/// Done cells are written sorted; the folder is created first because it may not exist on a first
/// save.
/// </summary>
void Write(){state.Done=checkedBlocks.OrderBy(i=>i).ToArray();Directory.CreateDirectory(DataFolder);File.WriteAllText(stateFile,json.Serialize(state));}
/// <summary>
/// Writes the state. A change of done cells since the last save becomes one undo step.
/// </summary>
internal void Save(){if(build==null)return;if(!checkedBlocks.SetEquals(savedDone)){undoSteps.Push(savedDone);redoSteps.Clear();savedDone=new HashSet<int>(checkedBlocks);}Write();}
/// <summary>
/// The current savedDone goes onto the other stack before popping, so undo then redo returns to the
/// same set. Write is used instead of Save so the restored set is not recorded as a new undo step
/// and the redo stack survives.
/// </summary>
internal void UndoRedo(bool redo){Stack<HashSet<int>> from=redo?redoSteps:undoSteps;if(build==null||from.Count==0)return;(redo?undoSteps:redoSteps).Push(savedDone);checkedBlocks=from.Pop();savedDone=new HashSet<int>(checkedBlocks);Write();RefreshAll();}
internal bool BlockDone(int cell)=>checkedBlocks.Contains(cell);
internal string LabelFor(int group)=>groupNames[group].Replace("minecraft:","").Replace('_',' ');
internal bool InSection(int x,int y,int z)=>section==null||section.Contains(x,y,z);
/// <summary>
/// listingSections is raised while the box changes so its handler does not call back here; clearing
/// shownBuild makes the 3D view rebuild for the new section.
/// </summary>
internal void SetSection(BuildSection s){section=s;listingSections=true;sections.SelectedIndex=s==null?0:sections.Items.IndexOf(s);listingSections=false;shownBuild=null;RefreshAll();}
/// <summary>
/// The list is refilled under the same flag, and the current section is selected again if it is
/// still in the list.
/// </summary>
void FillSections(){listingSections=true;sections.Items.Clear();sections.Items.Add("Whole build");sections.Items.AddRange(state.Sections.ToArray());sections.SelectedIndex=section==null?0:sections.Items.IndexOf(section);listingSections=false;}
internal void SetToolSelection(HashSet<int> cells){toolSelection=cells;view.Invalidate();}
/// <summary>
/// The layer is clamped to 0..H-1; with H 10, -1 becomes 0 and 12 becomes 9. Setting the slider and
/// number box may call back here with the same y, which finds no change and skips the refresh.
/// </summary>
internal void SetLayer(int y){if(build==null)return;y=Math.Max(0,Math.Min(build.H-1,y));bool changed=y!=Y;Y=y;verticalLayer.Value=y;layer.Value=y;if(changed)RefreshAll();}
internal void FocusCell(int x,int y,int z){focus=new[]{x,y,z};mode.SelectedIndex=0;SetLayer(y);RefreshAll();}
/// <summary>
/// The 3D view is only rebuilt when it is the shown mode; otherwise it waits until ModeChanged.
/// </summary>
internal void RefreshAll(){if(build!=null)summaryText.Text=build.W+" × "+build.H+" × "+build.L+" · layer "+Y+" · "+checkedBlocks.Count.ToString("N0")+" of "+solidCount.ToString("N0")+" blocks done";view.Invalidate();minimap.Invalidate();if(mode.SelectedIndex==3)Update3D();}
void ModeChanged(){bool threeD=mode.SelectedIndex==3;fly.Visible=threeD;view.Visible=!threeD;quickView.Active=threeD;quickView.Invalidate();for(int i=0;i<modeButtons.Length;i++){modeButtons[i].Active=i==mode.SelectedIndex;modeButtons[i].Invalidate();}if(threeD){Update3D();fly.Focus();}view.Invalidate();}
/// <summary>
/// Choosing a tool leaves the 3D view because tools are driven by clicks on the plan.
/// </summary>
void ChooseTool(string name,string hint){tool=name;toolAnchor=null;if(mode.SelectedIndex==3)mode.SelectedIndex=0;status.Text=hint;}
/// <summary>
/// Gives null on cancel, so callers can tell it from an empty answer.
/// </summary>
internal string Prompt(string title,string value){using(var form=new StudioDialog{Text=title,ClientSize=new Size(420,120)}){var box=new TextBox{Text=value,Bounds=new Rectangle(16,16,388,28)};form.Controls.Add(box);form.AcceptButton=AddButton(form,"OK",194,68,100,null);form.AcceptButton.DialogResult=DialogResult.OK;form.CancelButton=AddButton(form,"Cancel",304,68,100,null);form.CancelButton.DialogResult=DialogResult.Cancel;return form.ShowDialog(this)==DialogResult.OK?box.Text:null;}}
void ShowStartGuide(){using(var guide=new StudioDialog{Text="Welcome to the desk",ClientSize=new Size(520,190)}){var start=new StartGuide{guide=guide,desk=this};AddLabel(guide,"Open a Minecraft build (.schem or a world's level.dat) to rebuild it layer by layer. Connect Hytale's Assets.zip to see a replacement for each block.",20,18,480,70);AddButton(guide,"Open build",20,120,140,start.OpenClicked);AddButton(guide,"Connect Hytale textures",170,120,220,start.ConnectClicked);AddButton(guide,"Close",400,120,100,start.CloseClicked);guide.ShowDialog(this);}}
}
