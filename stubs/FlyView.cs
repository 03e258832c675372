// Stand-in for the desk's 3D renderer, which is not rebuilt here: a plain control that draws the
// boxes it is given as flat-shaded faces in a simple projection. Arrow keys turn the camera,
// Page Up and Page Down move it nearer and farther.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

internal class FlyView : Control
{
    private CameraData camera = new CameraData();
    /// <summary>Setting the camera takes a copy, so turning the view never changes a saved bookmark.</summary>
    public CameraData Camera { get { return camera; } set { camera = value.Copy(); Invalidate(); } }
    public ShapeBox[] Boxes = new ShapeBox[0];
    public Color[] Colors = new Color[0];

    public FlyView() { SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.Selectable, true); BackColor = StudioTheme.Canvas; }

    /// <summary>
    /// Air and the invisible markers (barrier, structure void, light) have no opacity.
    /// </summary>
    public static float Opacity(string state)
    {
        var name = (state ?? "").Split('[')[0];
        return name.EndsWith(":air") || name.EndsWith(":cave_air") || name.EndsWith(":void_air") || name.EndsWith(":barrier") || name.EndsWith(":structure_void") || name.EndsWith(":light") ? 0f : 1f;
    }

    /// <summary>
    /// Takes the boxes, in block units, with a colour each, and frames the camera around them.
    /// </summary>
    public void Show(ShapeBox[] boxes, Color[] colors)
    {
        Boxes = boxes; Colors = colors;
        if (boxes.Length > 0)
        {
            float x0 = boxes.Min(b => b.X), x1 = boxes.Max(b => b.X + b.W), y0 = boxes.Min(b => b.Y), y1 = boxes.Max(b => b.Y + b.H), z0 = boxes.Min(b => b.Z), z1 = boxes.Max(b => b.Z + b.D);
            Camera = new CameraData { X = (x0 + x1) / 2, Y = (y0 + y1) / 2, Z = (z0 + z1) / 2, Yaw = 45, Pitch = 30, Distance = Math.Max(x1 - x0, Math.Max(y1 - y0, z1 - z0)) * 2 };
        }
        Invalidate();
    }

    protected override bool IsInputKey(Keys keyData) { return keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData); }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Left) Camera.Yaw -= 15; else if (e.KeyCode == Keys.Right) Camera.Yaw += 15;
        else if (e.KeyCode == Keys.Up) Camera.Pitch = Math.Min(89, Camera.Pitch + 10); else if (e.KeyCode == Keys.Down) Camera.Pitch = Math.Max(-89, Camera.Pitch - 10);
        else if (e.KeyCode == Keys.PageUp) Camera.Distance *= 0.8f; else if (e.KeyCode == Keys.PageDown) Camera.Distance *= 1.25f;
        Invalidate(); base.OnKeyDown(e);
    }

    protected override void OnMouseDown(MouseEventArgs e) { Focus(); base.OnMouseDown(e); }

    protected override void OnPaint(PaintEventArgs e)
    {
        e.Graphics.Clear(BackColor);
        double yaw = Camera.Yaw * Math.PI / 180, pitch = Camera.Pitch * Math.PI / 180, scale = Math.Min(Width, Height) / Math.Max(1, Camera.Distance);
        Func<float, float, float, double[]> project = (x, y, z) =>
        {
            double dx = x - Camera.X, dy = y - Camera.Y, dz = z - Camera.Z;
            double rx = dx * Math.Cos(yaw) - dz * Math.Sin(yaw), rz = dx * Math.Sin(yaw) + dz * Math.Cos(yaw);
            double ry = dy * Math.Cos(pitch) - rz * Math.Sin(pitch), depth = dy * Math.Sin(pitch) + rz * Math.Cos(pitch);
            return new[] { Width / 2 + rx * scale, Height / 2 - ry * scale, depth };
        };
        var faces = Boxes.SelectMany((b, i) => new[]
        {
            new { Shade = 1.0, Corners = new[] { new[] { b.X, b.Y + b.H, b.Z }, new[] { b.X + b.W, b.Y + b.H, b.Z }, new[] { b.X + b.W, b.Y + b.H, b.Z + b.D }, new[] { b.X, b.Y + b.H, b.Z + b.D } }, Color = Colors[i] },
            new { Shade = 0.8, Corners = new[] { new[] { b.X, b.Y, b.Z + b.D }, new[] { b.X + b.W, b.Y, b.Z + b.D }, new[] { b.X + b.W, b.Y + b.H, b.Z + b.D }, new[] { b.X, b.Y + b.H, b.Z + b.D } }, Color = Colors[i] },
            new { Shade = 0.8, Corners = new[] { new[] { b.X, b.Y, b.Z }, new[] { b.X + b.W, b.Y, b.Z }, new[] { b.X + b.W, b.Y + b.H, b.Z }, new[] { b.X, b.Y + b.H, b.Z } }, Color = Colors[i] },
            new { Shade = 0.6, Corners = new[] { new[] { b.X, b.Y, b.Z }, new[] { b.X, b.Y, b.Z + b.D }, new[] { b.X, b.Y + b.H, b.Z + b.D }, new[] { b.X, b.Y + b.H, b.Z } }, Color = Colors[i] },
            new { Shade = 0.6, Corners = new[] { new[] { b.X + b.W, b.Y, b.Z }, new[] { b.X + b.W, b.Y, b.Z + b.D }, new[] { b.X + b.W, b.Y + b.H, b.Z + b.D }, new[] { b.X + b.W, b.Y + b.H, b.Z } }, Color = Colors[i] },
        }).Select(f => new { f.Shade, f.Color, Points = f.Corners.Select(c => project(c[0], c[1], c[2])).ToArray() }).OrderBy(f => f.Points.Average(p => p[2]));
        foreach (var f in faces)
            using (var fill = new SolidBrush(Color.FromArgb(f.Color.A, (int)(f.Color.R * f.Shade), (int)(f.Color.G * f.Shade), (int)(f.Color.B * f.Shade))))
                e.Graphics.FillPolygon(fill, f.Points.Select(p => new PointF((float)p[0], (float)p[1])).ToArray());
    }
}
