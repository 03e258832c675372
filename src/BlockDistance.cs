/*
 * Measures the per-axis grid gap between two map points, with Point.Y used as the Z axis.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal struct BlockDistance
{
    public int DX;
    public int DZ;
    public bool Aligned { get { return DX == 0 || DZ == 0; } }
    public int Apart { get { return DX + DZ; } }
    public int Span { get { return Apart + 1; } }
    /// <summary>
    /// Apart counts steps, Span counts blocks including both ends, and Between counts blocks
    /// strictly between them; DX=3, DZ=0 gives 3, 4 and 2.
    /// </summary>
    public int Between { get { return Math.Max(0, Apart - 1); } }
    public double Direct { get { return Math.Sqrt((double)DX * DX + (double)DZ * DZ); } }
    public static BlockDistance From(Point a, Point b)
    {
        return new BlockDistance { DX = Math.Abs(a.X - b.X), DZ = Math.Abs(a.Y - b.Y) };
    }
}
