/*
 * Downloads a release manifest over HTTPS, checks it, and provides custom-painted controls. Fetch
 * follows redirects itself and checks every hop with Https. It reads the body under a size cap and
 * passes the text to Parse, which uses Number and Https to check fields. Newer compares the parsed
 * version with the built-in one. StudioNumber combines a text box with two StudioArrow buttons.
 * StudioListHost pairs a StudioListBox with a StudioScrollBar and keeps them in step through
 * ScrollPositionChanged and ValueChanged, with a flag that stops each update echoing back.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Runtime.InteropServices;
using System.Net;
using System.Web.Script.Serialization;
class UpdateSource { public string manifestUrl=""; }
class UpdatePreferences { public bool CheckOnStartup=true; }
/// <summary>
/// JavaScriptSerializer fills these fields in Parse, and Parse accepts only schema 1.
/// </summary>
class ReleaseInfo { public int schema=0; public string version="",releaseNotes="",downloadUrl=""; }
static class ReleaseCheck {
  /// <summary>
  /// Rejects relative addresses, any scheme other than https, and any embedded user name or
  /// password. It throws InvalidDataException instead of returning null, so callers can use it as a
  /// guard.
  /// </summary>
  public static Uri Https(string url){Uri u;if(!Uri.TryCreate(url,UriKind.Absolute,out u)||u.Scheme!=Uri.UriSchemeHttps||!string.IsNullOrEmpty(u.UserInfo))throw new InvalidDataException("The update address must use HTTPS.");return u;}
  /// <summary>
  /// Missing build or revision parts parse as -1 and are raised to 0. Without that, "1.5" would
  /// compare lower than "1.5.0" in Newer, because -1 is less than 0.
  /// </summary>
  public static Version Number(string value){Version v;if(string.IsNullOrWhiteSpace(value)||!Version.TryParse(value,out v))throw new InvalidDataException("The release version is not valid.");return new Version(v.Major,v.Minor,Math.Max(0,v.Build),Math.Max(0,v.Revision));}
  /// <summary>
  /// The length is checked before deserializing, and the serializer is capped at the same 65536
  /// limit. A leading byte-order mark is removed first. Number and Https are called only for their
  /// exceptions. Missing notes get a default text before the 12000-character limit is tested.
  /// </summary>
  public static ReleaseInfo Parse(string text){if(text==null||text.Length>64*1024)throw new InvalidDataException("The release information is too large.");var ser=new System.Web.Script.Serialization.JavaScriptSerializer{MaxJsonLength=65536};ReleaseInfo r=ser.Deserialize<ReleaseInfo>(text.TrimStart('\uFEFF'));if(r==null||r.schema!=1)throw new InvalidDataException("The update format is not supported.");Number(r.version);Https(r.downloadUrl);if(r.releaseNotes==null)r.releaseNotes="No release notes provided.";if(r.releaseNotes.Length>12000)throw new InvalidDataException("The release notes are too long.");return r;}
  /// <summary>
  /// The comparison is strict: a manifest listing the same version as the built-in one returns
  /// false.
  /// </summary>
  public static bool Newer(ReleaseInfo info){return Number(info.version)>Number("1.5.2");}
  /// <summary>
  /// Redirects are followed by hand, with at most four requests in all. Each Location is resolved
  /// against the current address and passed through Https before the next request. If the fourth
  /// response is still a redirect, the loop ends and throws. One 20-second budget covers all hops
  /// and the body read, on top of the 8-second limits for each request. The body is capped twice:
  /// first by the declared Content-Length, then by counting bytes as they arrive, which also covers
  /// responses that send no length. The |= adds TLS 1.2 without removing protocols that are already
  /// enabled.
  /// </summary>
  public static ReleaseInfo Fetch(string address){Stopwatch clock=Stopwatch.StartNew();Uri u=Https(address);ServicePointManager.SecurityProtocol|=SecurityProtocolType.Tls12;for(int hop=0;hop<4;hop++){if(clock.ElapsedMilliseconds>20000)throw new TimeoutException();HttpWebRequest req=(HttpWebRequest)WebRequest.Create(u);req.AllowAutoRedirect=false;req.Timeout=8000;req.ReadWriteTimeout=8000;req.UserAgent="CitadelDesk/1.5.2";req.Accept="application/json";req.Credentials=null;req.UseDefaultCredentials=false;using(HttpWebResponse res=(HttpWebResponse)req.GetResponse()){int code=(int)res.StatusCode;if(code>=300&&code<400){string location=res.Headers["Location"];if(String.IsNullOrWhiteSpace(location))throw new InvalidDataException("The update address redirected without a destination.");u=Https(new Uri(u,location).AbsoluteUri);continue;}if(res.StatusCode!=HttpStatusCode.OK)throw new InvalidDataException("The update service returned an unexpected response.");if(res.ContentLength>65536)throw new InvalidDataException("The release information is too large.");using(Stream s=res.GetResponseStream())using(MemoryStream m=new MemoryStream()){byte[] b=new byte[4096];int n;while((n=s.Read(b,0,b.Length))>0){if(clock.ElapsedMilliseconds>20000)throw new TimeoutException();if(m.Length+n>65536)throw new InvalidDataException("The release information is too large.");m.Write(b,0,n);}return Parse(Encoding.UTF8.GetString(m.ToArray()));}}}throw new InvalidDataException("The update address redirected too many times.");}
}

/// <summary>
/// Clears to the parent's background, or to the card colour when there is no parent. It fills a
/// rounded rectangle that lightens on hover, then draws a three-point chevron. With Up set, the
/// middle point sits 2px above centre and the ends 2px below. The chevron uses the muted colour
/// when the button is disabled.
/// </summary>
class StudioArrow:Button{ public bool Up; bool hover; public StudioArrow(){FlatStyle=FlatStyle.Flat;FlatAppearance.BorderSize=0;SetStyle(ControlStyles.UserPaint|ControlStyles.OptimizedDoubleBuffer,true);Cursor=Cursors.Hand;TabStop=false;} protected override void OnMouseEnter(EventArgs e){ControlHelp.Ensure(this);hover=true;Invalidate();base.OnMouseEnter(e);} protected override void OnMouseLeave(EventArgs e){hover=false;Invalidate();base.OnMouseLeave(e);} protected override void OnPaint(PaintEventArgs e){e.Graphics.Clear(Parent==null?StudioTheme.Card:Parent.BackColor);e.Graphics.SmoothingMode=SmoothingMode.AntiAlias;using(GraphicsPath p=StudioTheme.Round(new RectangleF(0,0,Width-1,Height-1),4))using(SolidBrush b=new SolidBrush(hover?Color.FromArgb(44,66,72):Color.FromArgb(29,41,51)))e.Graphics.FillPath(b,p);float cx=Width/2f,cy=Height/2f;using(Pen pen=new Pen(Enabled?StudioTheme.Accent:StudioTheme.Muted,1.8f))e.Graphics.DrawLines(pen,new PointF[]{new PointF(cx-4,cy+(Up?2:-2)),new PointF(cx,cy+(Up?-2:2)),new PointF(cx+4,cy+(Up?2:-2))});}}

/// <summary>
/// Every change goes through the Value setter. It clamps to Minimum..Maximum and drops the fraction
/// with Truncate, so 2.7 becomes 2. It then rewrites the text, enables each arrow only if there is
/// room to move, and raises ValueChanged only when the stored number changed. Raising Minimum above
/// Maximum lifts Maximum with it, and Maximum cannot go below Minimum; both setters re-clamp the
/// current value. Typed text is applied on Enter or on focus loss, and text that does not parse is
/// reverted. The mouse wheel steps by one per event, whatever the delta. OnEnabledChanged re-runs
/// the setter to refresh the arrows.
/// </summary>
class StudioNumber:UserControl{ TextBox edit=new TextBox();StudioArrow up=new StudioArrow{Up=true},down=new StudioArrow();decimal minimum=0,maximum=100,value=0;public event EventHandler ValueChanged; public decimal Minimum{get{return minimum;} set{minimum=value;if(maximum<minimum)maximum=minimum;Value=this.value;}} public decimal Maximum{get{return maximum;} set{maximum=Math.Max(minimum,value);Value=this.value;}} public decimal Value{get{return value;} set{decimal v=Math.Max(minimum,Math.Min(maximum,Math.Truncate(value)));bool changed=v!=this.value;this.value=v;edit.Text=v.ToString();up.Enabled=Enabled&&v<maximum;down.Enabled=Enabled&&v>minimum;if(changed&&ValueChanged!=null)ValueChanged(this,EventArgs.Empty);}} public StudioNumber(){BackColor=StudioTheme.Card;edit.BorderStyle=BorderStyle.None;edit.BackColor=BackColor;edit.ForeColor=StudioTheme.Text;edit.AccessibleName="Layer number";Controls.Add(edit);Controls.Add(up);Controls.Add(down);up.AccessibleName="Layer up";down.AccessibleName="Layer down";up.Click+=delegate{Value+=1;};down.Click+=delegate{Value-=1;};edit.LostFocus+=delegate{Commit();};edit.KeyDown+=delegate(object s,KeyEventArgs e){if(e.KeyCode==Keys.Return){Commit();e.SuppressKeyPress=true;}else if(e.KeyCode==Keys.Up){Value+=1;e.SuppressKeyPress=true;}else if(e.KeyCode==Keys.Down){Value-=1;e.SuppressKeyPress=true;}};edit.MouseWheel+=delegate(object s,MouseEventArgs e){Value+=Math.Sign(e.Delta);};Height=40;} void Commit(){decimal v;if(decimal.TryParse(edit.Text,out v))Value=v;else edit.Text=value.ToString();} protected override void OnLayout(LayoutEventArgs e){base.OnLayout(e);edit.SetBounds(2,Math.Max(0,(Height-edit.PreferredHeight)/2),Math.Max(20,Width-36),edit.PreferredHeight);up.SetBounds(Width-28,0,28,Math.Max(12,Height/2-1));down.SetBounds(Width-28,Height/2+1,28,Math.Max(12,Height/2-1));} protected override void OnFontChanged(EventArgs e){base.OnFontChanged(e);if(edit!=null){edit.Font=Font;PerformLayout();}} protected override void OnEnabledChanged(EventArgs e){base.OnEnabledChanged(e);if(edit!=null)Value=value;}}

/// <summary>
/// The notification is queued with BeginInvoke so the list's state has settled before listeners
/// read TopIndex; the flag keeps only one notification queued at a time. The reentrancy guard stops
/// a listener's own scrolling from recursing. On Windows the native vertical scrollbar is hidden on every
/// notification.
/// </summary>
class StudioListBox:ListBox { [DllImport("user32.dll")]static extern bool ShowScrollBar(IntPtr hwnd,int bar,bool show); public event EventHandler ScrollPositionChanged; bool notifying,notifyQueued; void NotifyScroll(){if(notifying||!IsHandleCreated)return;notifying=true;try{if(Environment.OSVersion.Platform==PlatformID.Win32NT)ShowScrollBar(Handle,1,false);if(ScrollPositionChanged!=null)ScrollPositionChanged(this,EventArgs.Empty);}finally{notifying=false;}} protected override void WndProc(ref Message m){base.WndProc(ref m);if(m.Msg==0x180||m.Msg==0x181||m.Msg==0x182||m.Msg==0x184){if(!notifyQueued&&IsHandleCreated&&!IsDisposed){notifyQueued=true;BeginInvoke(new Action(delegate{notifyQueued=false;if(!IsDisposed)NotifyScroll();}));}return;}if(m.Msg==0x115||m.Msg==0x20A||m.Msg==0x100||m.Msg==0x197||m.Msg==0x05)NotifyScroll();} protected override void OnHandleCreated(EventArgs e){base.OnHandleCreated(e);NotifyScroll();} protected override void OnSelectedIndexChanged(EventArgs e){base.OnSelectedIndexChanged(e);NotifyScroll();}}
/// <summary>
/// Sync derives the bar from the list. With a 200px client height and 20px items, visible is 10, so
/// 25 items give PageSize 10 and Maximum 15. Max(1, …) guards against a zero item height. The
/// syncing flag stops reentrant Sync calls and blocks the bar's ValueChanged from writing TopIndex
/// back while Sync sets the bar. TopIndex is written only when the list has items.
/// </summary>
class StudioListHost:Panel { StudioListBox list;StudioScrollBar bar;bool syncing; public StudioListHost(StudioListBox list){this.list=list;bar=new StudioScrollBar();Dock=DockStyle.Fill;list.Dock=DockStyle.Fill;bar.Dock=DockStyle.Right;Controls.Add(list);Controls.Add(bar);list.ScrollPositionChanged+=delegate{Sync();};list.Resize+=delegate{Sync();};bar.ValueChanged+=delegate{if(!syncing&&list.Items.Count>0)list.TopIndex=bar.Value;};Sync();} void Sync(){if(syncing)return;syncing=true;try{int visible=Math.Max(1,list.ClientSize.Height/Math.Max(1,list.ItemHeight));bar.PageSize=visible;bar.Maximum=Math.Max(0,list.Items.Count-visible);bar.Value=list.Items.Count==0?0:list.TopIndex;}finally{syncing=false;}}}
