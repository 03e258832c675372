/*
 * Defines a named, inclusive box of cells in a build, and tests whether a cell is inside it and
 * whether the box fits the build.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;

class BuildSection {
  public string Id=Guid.NewGuid().ToString("N"), Name="Section"; public int X0,Y0,Z0,X1,Y1,Z1;
  /// <summary>
  /// Both ends are inclusive, so X0=X1=3 contains only x=3.
  /// </summary>
  public bool Contains(int x,int y,int z){return x>=X0&&x<=X1&&y>=Y0&&y<=Y1&&z>=Z0&&z<=Z1;}
  public override string ToString(){return Name;}
  public bool Valid(Build b){return !String.IsNullOrWhiteSpace(Id)&&!String.IsNullOrWhiteSpace(Name)&&X0>=0&&Y0>=0&&Z0>=0&&X1>=X0&&Y1>=Y0&&Z1>=Z0&&X1<b.W&&Y1<b.H&&Z1<b.L;}
}
