/*
 * Small helper objects that carry the state one event handler or background task needs, then call
 * back into the owning Desk form. Background work (`UpdateCheck.Fetch`, the selections' `Find`,
 * `MinimapRender.Render`) produces a result that `Finished` hands to the UI thread with
 * `BeginInvoke`. That result is dropped when the form is gone or when `desk.build` is no longer
 * the build captured in `source`. Dialog helpers for layer progress, bookmarks, cut view, region
 * picking, tool choice and import hold their controls and change shared Desk state, usually
 * followed by `Save`, a refresh or a 3D rebuild. Layout helpers reposition controls whenever their
 * container resizes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

internal partial class Desk : Form{
private sealed partial class HytaleMatchList{
/// <summary>
/// Each list item is a boxed palette index. The displayed name is the palette string with its state
/// part (from '[') removed, the "minecraft:" prefix stripped and underscores turned into spaces, so
/// "minecraft:oak_log[axis=y]" shows as "oak log". The icon falls back to a rendered image when
/// `IconFor` returns null.
/// </summary>
public void DrawMatch(object s,DrawItemEventArgs e){if(e.Index<0)return;int index=(int)list.Items[e.Index];HytaleMatch match=desk.hytaleMatches[index];MatchConfidence confidence=MatchConfidence.Assess(desk.build.Palette[index],match);using(var fill=new SolidBrush((e.State&DrawItemState.Selected)!=0?Color.FromArgb(32,60,66):StudioTheme.Card))e.Graphics.FillRectangle(fill,e.Bounds);if(match!=null&&match.Block!=null){Bitmap icon=HytaleAssets.IconFor(match.Block)??HytaleAssets.ImageFor(match.Block,2,false);if(icon!=null)e.Graphics.DrawImage(icon,new Rectangle(e.Bounds.X+12,e.Bounds.Y+10,62,62));}int left=e.Bounds.X+88,width=e.Bounds.Width-104;string name=desk.build.Palette[index].Split('[')[0].Replace("minecraft:","").Replace('_',' ');TextRenderer.DrawText(e.Graphics,name+"  →  "+(match!=null&&match.Block!=null?match.Block.Name:"Choose a block"),desk.Font,new Rectangle(left,e.Bounds.Y+11,width,25),StudioTheme.Text,TextFormatFlags.EndEllipsis);TextRenderer.DrawText(e.Graphics,confidence.Label,desk.Font,new Rectangle(left,e.Bounds.Y+43,width,26),confidence.Color,TextFormatFlags.EndEllipsis);}
/// <summary>
/// The detail text comes from the same confidence assessment that `DrawMatch` uses for the row's
/// label.
/// </summary>
public void ShowMatchDetail(object s,EventArgs e){if(list.SelectedIndex<0)return;int index=(int)list.SelectedItem;detail.Text=MatchConfidence.Assess(desk.build.Palette[index],desk.hytaleMatches[index]).Detail;}
/// <summary>
/// `populate` runs after the choice so the row is redrawn with the new match and confidence.
/// </summary>
public void ChooseMatch(object s,EventArgs e){if(list.SelectedIndex<0)return;desk.ChooseHytaleBlock((int)list.SelectedItem);populate();}
}

/// <summary>
/// Keeps the update notice at a fixed 535 px from the header's right edge.
/// </summary>
private sealed class HeaderLayout{public Desk desk;public Control header;public void PlaceNotice(object s,EventArgs e)=>desk.updateNotice.Left=header.Width-535;}

private sealed class StartupCheck{public Timer delay;public Desk desk;
/// <summary>
/// Stopping the timer first makes this a one-shot delay. Settings must be loaded before
/// `CheckOnStartup` is read, and no check starts without an update address.
/// </summary>
public void Tick(object s,EventArgs e){delay.Stop();if(desk.IsDisposed||Testing)return;desk.LoadUpdateSettings();if(desk.updatePreferences.CheckOnStartup&&!string.IsNullOrEmpty(desk.updateAddress))desk.CheckUpdates(false);}
public void Closed(object s,FormClosedEventArgs e){delay.Stop();delay.Dispose();}
}

private sealed class UpdateCheck{public string address;public Desk desk;public bool manual;
/// <summary>
/// `BeginInvoke` needs a live window handle. `InvalidOperationException` covers the handle being
/// destroyed between the check and the call.
/// </summary>
public void Finished(Task<ReleaseInfo> task){if(desk.IsDisposed||!desk.IsHandleCreated)return;try{desk.BeginInvoke(new Action(()=>Apply(task)));}catch(InvalidOperationException){}}
public ReleaseInfo Fetch()=>ReleaseCheck.Fetch(address);
/// <summary>
/// Runs on the UI thread. A failed fetch leaves `availableRelease` as it was and only opens the
/// dialog for a manual check. A newer release shows the notice with its version; otherwise the
/// notice is hidden and the release cleared.
/// </summary>
void Apply(Task<ReleaseInfo> task){if(desk.IsDisposed)return;desk.checkingUpdate=false;if(task.IsFaulted){desk.updateMessage="Couldn’t check for updates. Check your internet connection and try again.";if(manual)desk.ShowUpdates();return;}if(ReleaseCheck.Newer(task.Result)){desk.availableRelease=task.Result;desk.updateNotice.Visible=true;desk.updateNotice.Text="Update "+desk.availableRelease.version;}else{desk.availableRelease=null;desk.updateNotice.Visible=false;}desk.updateMessage=desk.availableRelease==null?"You’re up to date.":"A new version is ready.";if(manual)desk.ShowUpdates();}
}

private sealed class UpdateDialog{public StudioDialog dialog;public Desk desk;
/// <summary>
/// The dialog closes first; a manual check reopens it through `ShowUpdates` once the result
/// arrives.
/// </summary>
public void CheckAgain(object s,EventArgs e){dialog.Close();desk.CheckUpdates(true);}
/// <summary>
/// Any failure to launch the browser, including a bad URL, ends in the message box.
/// </summary>
public void OpenDownload(object s,EventArgs e){try{Process.Start(new ProcessStartInfo(ReleaseCheck.Https(desk.availableRelease.downloadUrl).AbsoluteUri){UseShellExecute=true});}catch{MessageBox.Show(dialog,"Could not open your browser. Try your usual download page.");}}
}

/// <summary>
/// The preference is saved at once on every toggle.
/// </summary>
private sealed class UpdateToggle{public UpdateDialog dialog;public StudioToggle automatic;public void Toggled(object s,EventArgs e){dialog.desk.updatePreferences.CheckOnStartup=automatic.Checked;dialog.desk.SaveUpdatePreferences();}}

/// <summary>
/// Passes true when the key is Y and false for any other key.
/// </summary>
private sealed class UndoKey{public KeyEventArgs e;public Desk desk;public void Run()=>desk.UndoRedo(e.KeyCode==Keys.Y);}

private sealed class GuardedClick{public Desk desk;public Action action;public void Click(object s,EventArgs e)=>desk.Guard(action);}

private sealed class VolumeSelection{public Build source;public BuildSection pattern;public Desk desk;
/// <summary>
/// `toolBusy` is cleared before the build check so the tool is freed even when the result is
/// discarded. The section is cleared before the new selection is applied.
/// </summary>
public void Finished(Task<HashSet<int>> t){if(desk.IsDisposed||!desk.IsHandleCreated)return;desk.BeginInvoke(new Action(()=>{desk.toolBusy=false;if(!ReferenceEquals(desk.build,source))return;if(t.IsFaulted){desk.status.Text=t.Exception.GetBaseException().Message;return;}desk.SetSection(null);desk.SetToolSelection(t.Result);desk.status.Text=desk.toolSelection.Count.ToString("N0")+" blocks in matching copies selected · identical orientation only";}));}
public HashSet<int> Find()=>BuildSelection.VolumePattern(source,pattern);
}

private sealed class CellSelection{public Point point;public int index;public Build source;public BuildSection scope;public int y;public Point? anchor;public string operation;public Desk desk;
/// <summary>
/// Unlike the volume search, this keeps the current section.
/// </summary>
public void Finished(Task<HashSet<int>> t){if(desk.IsDisposed||!desk.IsHandleCreated)return;desk.BeginInvoke(new Action(()=>{desk.toolBusy=false;if(!ReferenceEquals(desk.build,source))return;if(t.IsFaulted){desk.status.Text=t.Exception.GetBaseException().Message;return;}desk.SetToolSelection(t.Result);desk.status.Text=desk.toolSelection.Count.ToString("N0")+" blocks selected. Build tools → Mark selection completed, or clear selection.";}));}
/// <summary>
/// The "pattern" operation needs `anchor` to be set, because `.Value` throws on null. Any other
/// operation calls `Connected`, and it searches in 3D only for "connected3d".
/// </summary>
public HashSet<int> Find()=>operation=="pattern"?BuildSelection.Pattern(source,y,anchor.Value,point,scope):BuildSelection.Connected(source,index,operation=="connected3d",scope);
}

private sealed class LayerDialog{public Form form;}

private sealed class LayerProgress{public LayerDialog dialog;public ListView list;public Action refresh;public Desk desk;
/// <summary>
/// The third column takes whatever width remains past 454 px, but never less than 100.
/// </summary>
public void ResizeColumns(object s,EventArgs e)=>list.Columns[2].Width=Math.Max(100,list.ClientSize.Width-454);
/// <summary>
/// Counts the solid cells of the current layer inside the section, per block group. A cell index is
/// x+z*W+Y*W*L; with W=10, L=8, Y=2, x=3, z=1 that gives 3+10+160=173. Rows are sorted by remaining
/// count, highest first, and each row's Tag holds its group.
/// </summary>
public void Populate(){list.Items.Clear();var remaining=new Dictionary<int,int>();var done=new Dictionary<int,int>();for(int z=0;z<desk.build.L;z++)for(int x=0;x<desk.build.W;x++){int cell=x+z*desk.build.W+desk.Y*desk.build.W*desk.build.L;int block=desk.build.Data[cell];if(!desk.build.Solid(block)||!desk.InSection(x,desk.Y,z))continue;int group=desk.groups[block];if(!remaining.ContainsKey(group)){remaining[group]=0;done[group]=0;}if(desk.BlockDone(cell))done[group]++;else remaining[group]++;}foreach(int group in remaining.Keys.OrderByDescending(g=>remaining[g])){var item=new ListViewItem(new[]{desk.LabelFor(group),remaining[group].ToString("N0"),done[group].ToString("N0")});item.Tag=group;list.Items.Add(item);}}
/// <summary>
/// Walks the current layer's index range and recovers x as i%W and z as i/W%L. It selects only the
/// not-yet-done cells of the chosen group, then closes the dialog.
/// </summary>
public void SelectRemaining(){if(list.SelectedItems.Count==0)return;int group=(int)list.SelectedItems[0].Tag;var cells=new HashSet<int>();for(int i=desk.Y*desk.build.W*desk.build.L;i<(desk.Y+1)*desk.build.W*desk.build.L;i++)if(desk.build.Solid(desk.build.Data[i])&&desk.groups[desk.build.Data[i]]==group&&!desk.BlockDone(i)&&desk.InSection(i%desk.build.W,desk.Y,i/desk.build.W%desk.build.L))cells.Add(i);desk.SetToolSelection(cells);dialog.form.Close();}
/// <summary>
/// Adds every cell of the group on this layer and section to `checkedBlocks`, whether or not it was
/// already done, then saves and refreshes both the desk and this list.
/// </summary>
public void MarkDone(){if(list.SelectedItems.Count==0)return;int group=(int)list.SelectedItems[0].Tag;for(int i=desk.Y*desk.build.W*desk.build.L;i<(desk.Y+1)*desk.build.W*desk.build.L;i++)if(desk.build.Solid(desk.build.Data[i])&&desk.groups[desk.build.Data[i]]==group&&desk.InSection(i%desk.build.W,desk.Y,i/desk.build.W%desk.build.L))desk.checkedBlocks.Add(i);desk.Save();desk.RefreshAll();refresh();}
}

private sealed class BookmarkDialog{public Form form;}

private sealed class BookmarkList{public BookmarkDialog dialog;public StudioListBox list;public Action refresh;public Desk desk;
/// <summary>
/// Selects the first bookmark when there is one.
/// </summary>
public void Populate(){list.Items.Clear();list.Items.AddRange(desk.state.Bookmarks.Cast<object>().ToArray());if(list.Items.Count>0)list.SelectedIndex=0;}
/// <summary>
/// A bookmark with a camera switches to mode 3 and restores that camera; otherwise the view focuses
/// on its cell.
/// </summary>
public void GoTo(){var bookmark=list.SelectedItem as BuildBookmark;if(bookmark==null)return;desk.SetSection(null);if(bookmark.Camera!=null){desk.mode.SelectedIndex=3;desk.fly.Camera=bookmark.Camera;}else desk.FocusCell(bookmark.X,bookmark.Y,bookmark.Z);dialog.form.Close();}
/// <summary>
/// A cancelled or blank name leaves the bookmark unchanged.
/// </summary>
public void Rename(){var bookmark=list.SelectedItem as BuildBookmark;if(bookmark==null)return;string name=desk.Prompt("Rename bookmark",bookmark.Name);if(string.IsNullOrWhiteSpace(name))return;bookmark.Name=name.Trim();desk.Save();refresh();}
public void Remove(){var bookmark=list.SelectedItem as BuildBookmark;if(bookmark==null)return;desk.state.Bookmarks.Remove(bookmark);desk.Save();refresh();desk.view.Invalidate();}
}

private sealed class ReplacementPreview{public HashSet<int> affected;public StudioToggle highlight;public Desk desk;public Dictionary<string,string> replacements;
/// <summary>
/// Matches on the block's base name, the part before '[', so every state of a replaced block
/// counts.
/// </summary>
public bool Affects(int i)=>desk.build.Palette[i]!=null&&replacements.ContainsKey(desk.build.Palette[i].Split('[')[0]);
/// <summary>
/// Clearing `shownBuild` forces `Update3D` to rebuild. The camera is saved and restored so the
/// rebuild doesn't move the view.
/// </summary>
public void Toggle(object s,EventArgs e){desk.previewPalette=highlight.Checked?affected:null;CameraData camera=desk.fly.Camera;desk.shownBuild=null;desk.Update3D();desk.fly.Camera=camera;desk.view.Invalidate();}
}

private sealed class CutView{public Form form;public StudioComboBox axis;public StudioToggle enabled;public StudioToggle reverse;public StudioSlider slider;public Label label;public Timer debounce;public Build source;public Action apply;public Action queue;public Desk desk;
public void DrawAxis(object s,DrawItemEventArgs e){using(var fill=new SolidBrush(StudioTheme.Card))e.Graphics.FillRectangle(fill,e.Bounds);if(e.Index>=0)TextRenderer.DrawText(e.Graphics,System.Convert.ToString(axis.Items[e.Index]),desk.Font,e.Bounds,StudioTheme.Text,TextFormatFlags.VerticalCenter);}
/// <summary>
/// Closes itself if another build was loaded. Otherwise it copies the cut settings to Desk and
/// rebuilds with the camera preserved.
/// </summary>
public void Apply(){if(!ReferenceEquals(desk.build,source)){form.Close();return;}desk.cutEnabled=enabled.Checked;desk.cutAxis=axis.SelectedIndex;desk.cutReverse=reverse.Checked;desk.cutPosition=slider.Value;CameraData camera=desk.fly.Camera;desk.shownBuild=null;desk.Update3D();desk.fly.Camera=camera;}
/// <summary>
/// The label shows the slider value minus one, so slider 5 reads "= 4". Restarting the timer delays
/// the apply until dragging pauses.
/// </summary>
public void Queue(){label.Text="Cut at local "+new[]{"X","Y","Z"}[axis.SelectedIndex]+" = "+(slider.Value-1)+" · pause dragging to update";debounce.Stop();debounce.Start();}
/// <summary>
/// Stopping the timer means one apply per pause.
/// </summary>
public void DebounceTick(object s,EventArgs e){debounce.Stop();desk.Guard(apply);}
public void EnabledToggled(object s,EventArgs e)=>queue();
/// <summary>
/// The slider maximum becomes the build's size on the chosen axis (X→W, Y→H, Z→L), and the current
/// value is clamped to it.
/// </summary>
public void AxisChanged(object s,EventArgs e){slider.Maximum=new[]{source.W,source.H,source.L}[axis.SelectedIndex];slider.Value=Math.Min(slider.Value,slider.Maximum);queue();}
public void ReverseToggled(object s,EventArgs e)=>queue();
public void SliderMoved(object s,EventArgs e)=>queue();
public void CloseClicked(object s,EventArgs e)=>form.Close();
/// <summary>
/// Applies the final settings on close so a change still waiting on the debounce is not lost.
/// </summary>
public void Closed(object s,FormClosedEventArgs e){debounce.Stop();debounce.Dispose();if(ReferenceEquals(desk.build,source))desk.Guard(apply);}
}

private sealed class MinimapRender{public Build source;public Color[] palette;public int token;public Desk desk;
/// <summary>
/// Only the newest request, matched by `token`, for the same build replaces the minimap. Stale
/// bitmaps and the previous image are disposed.
/// </summary>
public void Finished(Task<Bitmap> t){if(t.IsFaulted)return;if(desk.IsDisposed||!desk.IsHandleCreated){t.Result.Dispose();return;}desk.BeginInvoke(new Action(()=>{if(token!=desk.minimapRequest||!ReferenceEquals(desk.build,source)){t.Result.Dispose();return;}if(desk.minimapImage!=null)desk.minimapImage.Dispose();desk.minimapImage=t.Result;desk.minimap.Invalidate();}));}
/// <summary>
/// Each of the 160×146 pixels samples a column at x=px*W/160, clamped, so W=320 and px=10 give
/// x=20. The column is scanned top-down for the first solid block with opacity above zero; if none
/// is found, the pixel gets the canvas colour.
/// </summary>
public Bitmap Render(){var image=new Bitmap(160,146);for(int py=0;py<146;py++)for(int px=0;px<160;px++){int x=Math.Min(source.W-1,px*source.W/160),z=Math.Min(source.L-1,py*source.L/146);Color color=StudioTheme.Canvas;for(int y=source.H-1;y>=0;y--){int block=source.At(x,y,z);if(source.Solid(block)&&FlyView.Opacity(source.Palette[block])>0f){color=palette[block];break;}}image.SetPixel(px,py,color);}return image;}
}

private sealed class SidebarLayout{public Panel right;public Button down;public Panel summary;public FlowLayoutPanel controls;public Desk desk;
/// <summary>
/// The down button stays 49 px above the bottom, and the layer slider's height stays at least 40.
/// </summary>
public void RightResized(object s,EventArgs e){down.Location=new Point(20,right.Height-49);desk.verticalLayer.SetBounds(16,149,48,Math.Max(40,right.Height-210));}
public void SummaryResized(object s,EventArgs e)=>controls.Width=Math.Max(780,summary.Width-174);
}

private sealed class ModeChoice{public int chosen;public Desk desk;public void Choose(object sender,EventArgs e)=>desk.mode.SelectedIndex=chosen;}

private sealed class CheckToggle{public CheckBox control;public void Toggle(object sender,EventArgs e)=>control.Checked=!control.Checked;}

private sealed class FilterLayout{public Panel filter;public StudioButton clear;public Desk desk;public void Resize(object s,EventArgs e){desk.search.Width=filter.Width-109;clear.Left=filter.Width-82;}}

/// <summary>
/// State shared by the import window, the process watcher and the code that reads the outcome.
/// </summary>
private sealed class ImportRun{public string output;public ImportReply result;public Exception failure;public bool completed;public bool cancelled;public Desk desk;}

private sealed class ImportWindow{public ImportRun run;public Form form;public void CloseForm(object s,EventArgs e)=>form.Close();}

/// <summary>
/// A close before completion counts as a cancel and kills the process; errors while killing are
/// ignored.
/// </summary>
private sealed class ImportProcess{public ImportRun run;public Process process;public void Closing(object s,FormClosingEventArgs e){if(run.completed)return;run.cancelled=true;try{if(!process.HasExited)process.Kill();}catch{}}}

private sealed class ImportWatch{public ImportProcess importer;public ImportWindow window;public ImportRun run;public Timer timer;
/// <summary>
/// Polls until the importer exits. The output must exist and be at most 1 MiB. A reply carrying
/// `error` becomes an exception with that text, and any failure is stored in `run.failure`.
/// `completed` is set before closing so `Closing` doesn't treat the close as a cancel.
/// </summary>
public void Tick(object s,EventArgs e){if(!importer.process.HasExited)return;timer.Stop();try{if(!File.Exists(run.output))throw new InvalidDataException("The importer stopped before finishing. The file may be damaged or use a newer format.");if(new FileInfo(run.output).Length>1048576L)throw new InvalidDataException("Invalid importer response.");run.result=run.desk.json.Deserialize<ImportReply>(File.ReadAllText(run.output));if(run.result==null||run.result.error!=null)throw new InvalidDataException(run.result==null?"Invalid importer response.":run.result.error);}catch(Exception failure){run.failure=failure;}run.completed=true;window.form.Close();}
}

private sealed class ImportRequest{public Dictionary<string,object> request;}

private sealed class RegionForm{public Form form;}

private sealed class RegionPicker{public RegionForm dialog;public ImportRequest request;public StudioComboBox world;public StudioComboBox dim;public NumericUpDown[] numbers;
/// <summary>
/// Falls back to a single "default" dimension and selects the first one.
/// </summary>
public void WorldChanged(object s,EventArgs e){dim.Items.Clear();dim.Items.AddRange(((ImportWorld)world.SelectedItem).dimensions??new[]{"default"});dim.SelectedIndex=0;}
/// <summary>
/// The max fields are inclusive, so one is added to make them exclusive. Each size must be
/// 1–60,000,000, and the division test catches a product over the limit before multiplying. For
/// example, 0..99, 0..63 and 0..99 give 100×64×100 = 640,000 cells. Setting `DialogResult` closes
/// the modal form.
/// </summary>
public void Confirm(object s,EventArgs e){int[] min=numbers.Take(3).Select(n=>(int)n.Value).ToArray();int[] max=numbers.Skip(3).Select(n=>(int)n.Value+1).ToArray();long cells=1;for(int i=0;i<3;i++){long size=max[i]-min[i];if(size<1||size>60000000L||cells>60000000L/size){MessageBox.Show(dialog.form,"Choose an area between 1 and 60 million cells.");return;}cells*=size;}request.request["world"]=((ImportWorld)world.SelectedItem).id;request.request["dimension"]=System.Convert.ToString(dim.SelectedItem);request.request["min"]=min;request.request["max"]=max;dialog.form.DialogResult=DialogResult.OK;}
}

private sealed class GuardedAction{public Desk desk;public Action action;public void Click(object s,EventArgs e)=>desk.Guard(action);}

private sealed class ToolChoices{public List<ToolChoice> choices;public Action selected;public Desk desk;public void Add(string group,string title,string description,Action run)=>choices.Add(new ToolChoice{Group=group,Title=title,Description=description,Run=run});}

private sealed class ToolForm{public Form form;}

private sealed class ToolHelp{public StudioHints help;}

private sealed class ToolGroups{public ToolHelp hints;public ToolForm window;public ToolChoices tools;public FlowLayoutPanel tabs;public FlowLayoutPanel list;public Action<string> populate;
/// <summary>
/// Old buttons are disposed, not just removed. The matching tab is marked primary. A choice that
/// needs a build is disabled while none is loaded. A click stores the choice's `Run` in
/// `tools.selected` and closes the form with OK.
/// </summary>
public void Show(string group){foreach(Control old in list.Controls.Cast<Control>().ToArray()){list.Controls.Remove(old);old.Dispose();}foreach(StudioButton tab in tabs.Controls){tab.Primary=tab.Text==group;tab.Invalidate();}foreach(ToolChoice item in tools.choices.Where(c=>c.Group==group)){var button=new StudioButton{Text=item.Title,Width=480,Height=39,Margin=new Padding(0,0,0,5),Enabled=!item.NeedsBuild||tools.desk.build!=null};hints.help.SetToolTip(button,item.Description);button.AccessibleDescription=item.Description;button.Click+=(s,e)=>{tools.selected=item.Run;window.form.DialogResult=DialogResult.OK;};list.Controls.Add(button);}}
}

private sealed class ToolGroupTab{public ToolGroups groups;public string group;public void Click(object s,EventArgs e)=>groups.populate(group);}

private sealed class StartGuide{public StudioDialog guide;public Desk desk;
/// <summary>
/// The guide closes before the open dialog appears.
/// </summary>
public void OpenClicked(object s,EventArgs e){guide.Close();desk.Guard(desk.Open);}
public void ConnectClicked(object s,EventArgs e){guide.Close();desk.Guard(ConnectAssets);}
public void CloseClicked(object s,EventArgs e)=>guide.Close();
void ConnectAssets()=>desk.ConnectHytaleAssets();
}

private sealed class TopLayout{public Action layout;public Desk desk;public Panel top;
/// <summary>
/// The access bar leaves 292 px on the right but stays at least 600 wide; the quick view sits 110
/// px from the right edge.
/// </summary>
public void Arrange(){desk.accessBar.Width=Math.Max(600,top.Width-292);desk.quickView.Location=new Point(top.Width-110,6);}
public void Resized(object s,EventArgs e)=>layout();
}

private sealed partial class dd{public Desk desk;public Action action;}
}
