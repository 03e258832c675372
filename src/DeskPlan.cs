using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

internal partial class Desk{
/// <summary>
/// Turns a point of a w×l plan by quarter turns, as BlockShape.Footprint turns a footprint; the
/// turned plan is l×w for odd turns.
/// </summary>
static PointF Turn(float x,float z,float w,float l,int turns){switch(turns){case 1:return new PointF(l-z,x);case 2:return new PointF(w-x,l-z);case 3:return new PointF(z,w-x);default:return new PointF(x,z);}}
PointF Cell(int x,int z){PointF p=Turn(x+.5f,z+.5f,build.W,build.L,rotation);return new PointF(p.X-.5f,p.Y-.5f);}
void Grid(out float cell,out PointF origin,out SizeF size){size=rotation%2==0?new SizeF(build.W,build.L):new SizeF(build.L,build.W);cell=Math.Max(1f,Math.Min((view.Width-24f)/size.Width,(view.Height-24f)/size.Height));origin=new PointF((view.Width-cell*size.Width)/2,(view.Height-cell*size.Height)/2);}
static Color Mix(Color a,Color c,float t)=>Color.FromArgb((int)(a.R+(c.R-a.R)*t),(int)(a.G+(c.G-a.G)*t),(int)(a.B+(c.B-a.B)*t));
/// <summary>
/// The cell the plan shows for column x,z: in Layer mode the layer's cell; in Through mode the
/// layer's cell or, when that is empty, the nearest block below it, faded; in Plan mode the
/// column's top block. -1 when there is none.
/// </summary>
int ShownCell(int x,int z,out bool faded){faded=false;int m=mode.SelectedIndex;for(int y=m==2?build.H-1:Y;y>=0;y--){int cell=x+z*build.W+y*build.W*build.L;if(build.Solid(build.Data[cell])){faded=m==1&&y<Y;return cell;}if(m!=1&&m!=2)break;}return -1;}
void PaintPlan(object s,PaintEventArgs e){if(build==null||mode.SelectedIndex==3)return;Graphics g=e.Graphics;float cell;PointF origin;SizeF size;Grid(out cell,out origin,out size);string find=search.Text.Trim().ToLowerInvariant();int area=build.W*build.L;
using(var done=new Pen(Color.FromArgb(220,16,41,37),Math.Max(1.5f,cell/8)))for(int z=0;z<build.L;z++)for(int x=0;x<build.W;x++){bool faded;int index=ShownCell(x,z,out faded);if(index<0)continue;int block=build.Data[index];PointF at=Cell(x,z);var r=new RectangleF(origin.X+at.X*cell,origin.Y+at.Y*cell,cell,cell);if(cell>8)r.Inflate(-.5f,-.5f);Color c=colors[block];if(faded||!InSection(x,index/area,z)||find!=""&&!LabelFor(groups[block]).Contains(find))c=Mix(c,StudioTheme.Canvas,0.7f);
using(var fill=new SolidBrush(c)){if(shapes[block].Partial&&shapes[block].Boxes!=null){using(var under=new SolidBrush(Mix(c,StudioTheme.Canvas,0.8f)))g.FillRectangle(under,r);foreach(ShapeBox box in shapes[block].Boxes){RectangleF f=BlockShape.Footprint(box,rotation);g.FillRectangle(fill,r.X+f.X*cell,r.Y+f.Y*cell,f.Width*cell,f.Height*cell);}}else g.FillRectangle(fill,r);}
if(BlockDone(index))g.DrawLines(done,new[]{new PointF(r.X+cell*.2f,r.Y+cell*.5f),new PointF(r.X+cell*.42f,r.Y+cell*.72f),new PointF(r.X+cell*.8f,r.Y+cell*.28f)});}
var edges=new List<ConnectedEdge>();foreach(int i in toolSelection.Where(i=>i/area==Y)){int x=i%build.W,z=i/build.W%build.L;if(z==0||!toolSelection.Contains(i-build.W))edges.Add(new ConnectedEdge(x,z,x+1,z));if(z==build.L-1||!toolSelection.Contains(i+build.W))edges.Add(new ConnectedEdge(x,z+1,x+1,z+1));if(x==0||!toolSelection.Contains(i-1))edges.Add(new ConnectedEdge(x,z,x,z+1));if(x==build.W-1||!toolSelection.Contains(i+1))edges.Add(new ConnectedEdge(x+1,z,x+1,z+1));}
using(var pen=new Pen(StudioTheme.Accent,2))foreach(ConnectedEdge edge in edges){PointF p=Turn(edge.X1,edge.Z1,build.W,build.L,rotation),q=Turn(edge.X2,edge.Z2,build.W,build.L,rotation);g.DrawLine(pen,origin.X+p.X*cell,origin.Y+p.Y*cell,origin.X+q.X*cell,origin.Y+q.Y*cell);}
using(var mark=new SolidBrush(Color.White))foreach(BuildBookmark m in state.Bookmarks.Where(m=>m.Camera==null&&m.Y==Y)){PointF p=Cell(m.X,m.Z);g.FillEllipse(mark,origin.X+(p.X+.3f)*cell,origin.Y+(p.Y+.3f)*cell,cell*.4f,cell*.4f);}
if(focus!=null&&focus[1]==Y){PointF p=Cell(focus[0],focus[2]);using(var pen=new Pen(Color.White,2))g.DrawRectangle(pen,origin.X+p.X*cell,origin.Y+p.Y*cell,cell,cell);}}
/// <summary>
/// A click with no tool focuses the cell and toggles the done mark of the block shown there.
/// Measure and Repeating pattern take two clicks; the other tools run on the first.
/// </summary>
internal void ClickPlan(Point p){if(build==null)return;float cell;PointF origin;SizeF size;Grid(out cell,out origin,out size);float u=(p.X-origin.X)/cell,v=(p.Y-origin.Y)/cell;if(u<0||v<0||u>=size.Width||v>=size.Height)return;PointF back=Turn((int)u+.5f,(int)v+.5f,size.Width,size.Height,(4-rotation)%4);int x=(int)back.X,z=(int)back.Y;var point=new Point(x,z);bool faded;int index=ShownCell(x,z,out faded);
if(tool=="measure"||tool=="pattern"&&toolAnchor==null){if(toolAnchor==null){toolAnchor=point;status.Text=tool=="measure"?"Click the second block.":"Click the opposite corner of the pattern.";return;}BlockDistance d=BlockDistance.From(toolAnchor.Value,point);status.Text="DX "+d.DX+" · DZ "+d.DZ+" · "+d.Apart+" apart · span "+d.Span+" · "+d.Between+" between · direct "+d.Direct.ToString("0.##");tool=null;toolAnchor=null;return;}
if(tool!=null){if(toolBusy)return;if(index<0&&tool!="pattern"){status.Text="Click a block.";return;}var selection=new CellSelection{point=point,index=index,source=build,scope=section,y=Y,anchor=toolAnchor,operation=tool,desk=this};tool=null;toolAnchor=null;toolBusy=true;status.Text="Selecting…";Task.Run(new Func<HashSet<int>>(selection.Find)).ContinueWith(selection.Finished);return;}
focus=new[]{x,index<0?Y:index/(build.W*build.L),z};if(index>=0){if(!checkedBlocks.Remove(index))checkedBlocks.Add(index);Save();}RefreshAll();}
/// <summary>
/// Hands the 3D view the boxes of every visible block inside the section and the cut, unless it
/// already shows this build; clearing shownBuild forces a rebuild.
/// </summary>
internal void Update3D(){if(build==null||ReferenceEquals(shownBuild,build))return;var boxes=new List<ShapeBox>();var tints=new List<Color>();var at=new int[3];for(int y=0;y<build.H;y++)for(int z=0;z<build.L;z++)for(int x=0;x<build.W;x++){int block=build.At(x,y,z);at[0]=x;at[1]=y;at[2]=z;if(!build.Solid(block)||FlyView.Opacity(build.Palette[block])<=0f||!InSection(x,y,z)||cutEnabled&&(cutReverse?at[cutAxis]<cutPosition-1:at[cutAxis]>cutPosition-1))continue;foreach(ShapeBox box in shapes[block].Boxes??new[]{new ShapeBox(0,0,0,1,1,1)}){boxes.Add(new ShapeBox(x+box.X,y+box.Y,z+box.Z,box.W,box.H,box.D));tints.Add(previewPalette!=null&&previewPalette.Contains(block)?StudioTheme.Accent:colors[block]);}}fly.Show(boxes.ToArray(),tints.ToArray());shownBuild=build;}
}
