/*
 * Draws custom icon buttons and a menu bar with delayed hover hints, and defines an integer edge
 * record. The icon button draws its base look, then strokes a vector glyph chosen by the Glyph
 * string and centred on the button. The menu bar tracks the item under the mouse and shows that
 * item's tooltip text only after a pause.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
/// <summary>
/// Text is emptied so that only the stroked glyph marks the button.
/// </summary>
class StudioIconButton:StudioButton{public string Glyph;public bool Active;public StudioIconButton(){AutoSize=false;MinimumSize=new Size(40,40);Size=new Size(44,44);Padding=new Padding(0);Text="";}
/// <summary>
/// Primary is set from Active before base.OnPaint, so the base drawing already uses the active
/// style when the glyph is stroked over it. A Glyph value that matches no case adds no glyph. In
/// "layers", i=1 is drawn first (y=cy+5), then i=0 (y=cy-4). In "measure", the ticks at i=-8, 0 and
/// 8 satisfy i%8==0 and reach y=0, while those at -4 and 4 stop at -2.
/// </summary>
protected override void OnPaint(PaintEventArgs e){Primary=Active;base.OnPaint(e);Graphics g=e.Graphics;g.SmoothingMode=SmoothingMode.AntiAlias;Color c=Active?Color.FromArgb(16,41,37):(Enabled?StudioTheme.Text:StudioTheme.Muted);using(Pen p=new Pen(c,1.8f)){p.StartCap=p.EndCap=LineCap.Round;float cx=Width/2f,cy=Height/2f;switch(Glyph){case"close":g.DrawLine(p,cx-8,cy-8,cx+8,cy+8);g.DrawLine(p,cx+8,cy-8,cx-8,cy+8);break;case"layers":for(int i=1;i>=0;i--){float y=cy-4+i*9;g.DrawPolygon(p,new PointF[]{new PointF(cx,y-7),new PointF(cx+11,y),new PointF(cx,y+7),new PointF(cx-11,y)});}break;case"through":for(int i=0;i<3;i++){float y=cy-7+i*7;g.DrawLines(p,new PointF[]{new PointF(cx-11,y),new PointF(cx,y+5),new PointF(cx+11,y)});}break;case"plan":g.DrawRectangle(p,cx-10,cy-10,20,20);g.DrawLine(p,cx,cy-10,cx,cy+10);g.DrawLine(p,cx-10,cy,cx+10,cy);break;case"slice":g.DrawPolygon(p,new PointF[]{new PointF(cx,cy-5),new PointF(cx+12,cy),new PointF(cx,cy+5),new PointF(cx-12,cy)});break;case"cube":g.DrawPolygon(p,new PointF[]{new PointF(cx,cy-12),new PointF(cx+11,cy-6),new PointF(cx+11,cy+7),new PointF(cx,cy+13),new PointF(cx-11,cy+7),new PointF(cx-11,cy-6)});g.DrawLine(p,cx-11,cy-6,cx,cy);g.DrawLine(p,cx+11,cy-6,cx,cy);g.DrawLine(p,cx,cy,cx,cy+13);break;case"home":g.DrawLines(p,new[]{new PointF(cx-11,cy),new PointF(cx,cy-10),new PointF(cx+11,cy)});g.DrawLines(p,new[]{new PointF(cx-8,cy-2),new PointF(cx-8,cy+10),new PointF(cx+8,cy+10),new PointF(cx+8,cy-2)});g.DrawRectangle(p,cx-3,cy+3,6,7);break;case"tools":g.DrawLine(p,cx-9,cy-8,cx+9,cy+8);g.DrawLine(p,cx+9,cy-8,cx-9,cy+8);g.DrawEllipse(p,cx-12,cy-12,6,6);g.DrawEllipse(p,cx+6,cy-12,6,6);break;case"rotate":g.DrawArc(p,cx-10,cy-10,20,20,40,280);g.DrawLines(p,new[]{new PointF(cx+8,cy-12),new PointF(cx+11,cy-4),new PointF(cx+3,cy-5)});break;case"measure":GraphicsState s=g.Save();g.TranslateTransform(cx,cy);g.RotateTransform(-40);g.DrawRectangle(p,-13,-6,26,12);for(int i=-8;i<=8;i+=4)g.DrawLine(p,i,-6,i,i%8==0?0:-2);g.Restore(s);break;case"check":g.DrawLines(p,new[]{new PointF(cx-10,cy),new PointF(cx-3,cy+7),new PointF(cx+11,cy-9)});break;case"connected":g.DrawRectangle(p,cx-11,cy-10,10,10);g.DrawRectangle(p,cx+1,cy-10,10,10);g.DrawRectangle(p,cx-11,cy+2,10,10);g.DrawRectangle(p,cx+1,cy+2,10,10);break;}}}}
/// <summary>
/// ShowItemToolTips is false, so the only hints shown are the delayed ones from help.
/// </summary>
class StudioTopBar:MenuStrip{private readonly StudioHints help;private readonly Timer delay;private ToolStripItem current;public StudioTopBar(){help=new StudioHints();delay=new Timer(){Interval=950};Renderer=new StudioMenuRenderer();BackColor=StudioTheme.Card;ForeColor=StudioTheme.Text;Font=new Font("Segoe UI",10f);AutoSize=false;ShowItemToolTips=false;Padding=new Padding(0);MouseMove+=OnBarMouseMove;MouseLeave+=OnBarMouseLeave;delay.Tick+=OnDelayTick;}
protected override void Dispose(bool disposing){if(disposing){help.Dispose();delay.Dispose();}base.Dispose(disposing);}
/// <summary>
/// Moving within the same item returns early and keeps the countdown running. Reaching a new item
/// hides any shown hint and restarts the 950 ms countdown, and a gap leaves the timer stopped.
/// </summary>
void OnBarMouseMove(object s,MouseEventArgs e){ToolStripItem i=GetItemAt(e.Location);if(current==i)return;delay.Stop();help.Hide(this);current=i;if(i!=null)delay.Start();}
void OnBarMouseLeave(object s,EventArgs e){delay.Stop();help.Hide(this);current=null;}
/// <summary>
/// The timer is stopped first, so each hover shows at most one hint. The hint appears at the item's
/// left edge, 6 px below the bar.
/// </summary>
void OnDelayTick(object s,EventArgs e){delay.Stop();if(current!=null&&!string.IsNullOrEmpty(current.ToolTipText))help.ShowHint(current.ToolTipText,this,current.Bounds.Left,Height+6);}}
/// <summary>
/// Holds two integer endpoints, (X1,Z1) and (X2,Z2).
/// </summary>
struct ConnectedEdge{public int X1,Z1,X2,Z2;
public ConnectedEdge(int x1,int z1,int x2,int z2){X1=x1;Z1=z1;X2=x2;Z2=z2;}}
