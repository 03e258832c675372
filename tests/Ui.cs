using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the desk as a person would: shown, with its dialogs answered when they open.</summary>
static class Ui
{
    static Ui()
    {
        Desk.Testing = true;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "desk-tests-" + Guid.NewGuid().ToString("N")));
    }

    public static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

    /// <summary>Shows a desk with the sample opened; a schematic is copied first, so no test sees another's saved marks.</summary>
    public static Desk Open(string name)
    {
        var desk = new Desk();
        desk.Show();
        if (name != null) desk.Open(name.EndsWith(".schem") ? Copy(name) : Data(name));
        return desk;
    }

    public static string Copy(string name)
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(name));
        File.Copy(Data(name), file);
        return file;
    }

    /// <summary>Acts on the next dialog with this title once it is shown.</summary>
    public static void Next(string title, Action<Form> act)
    {
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Text == title);
            if (form == null) return;
            timer.Dispose();
            act(form);
        };
        timer.Start();
    }

    /// <summary>Chooses a tool in the tools dialog, as a person does.</summary>
    public static void Tool(Desk desk, string group, string title)
    {
        Next("Tools", f => { Click(f, group); Click(f, title); });
        desk.ShowTools();
    }

    public static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(20)) throw new TimeoutException();
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    public static T Find<T>(Control parent, Func<T, bool> which = null) where T : Control
    {
        foreach (Control c in parent.Controls)
        {
            if (c is T found && (which == null || which(found))) return found;
            var inner = Find(c, which);
            if (inner != null) return inner;
        }
        return null;
    }

    public static void Click(Control parent, string text) => Find<Button>(parent, b => b.Text == text || b.AccessibleName == text).PerformClick();

    /// <summary>The centre of plan cell (u, v) on a grid of gw × gl cells, as the desk lays it out.</summary>
    public static Point At(Desk desk, int u, int v, int gw, int gl)
    {
        float cell = Math.Max(1f, Math.Min((desk.view.Width - 24f) / gw, (desk.view.Height - 24f) / gl));
        return new Point((int)((desk.view.Width - cell * gw) / 2 + (u + .5f) * cell), (int)((desk.view.Height - cell * gl) / 2 + (v + .5f) * cell));
    }

    public static void Click(Desk desk, int x, int z) => desk.ClickPlan(At(desk, x, z, desk.build.W, desk.build.L));

    public static Color Pixel(Desk desk, Point p)
    {
        using (var image = new Bitmap(desk.view.Width, desk.view.Height))
        {
            desk.view.DrawToBitmap(image, new Rectangle(Point.Empty, image.Size));
            return image.GetPixel(p.X, p.Y);
        }
    }
}
