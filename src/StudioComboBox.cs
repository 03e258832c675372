/*
 * Draws over a combo box after each paint message using theme colours. A card-coloured block
 * covers the standard drop button, a chevron is drawn in its place, and a one-pixel border
 * outlines the control.
 */
using System.Drawing;
using System.Windows.Forms;

internal class StudioComboBox : ComboBox
{
    protected override void WndProc(ref Message m)
    {
        base.WndProc(ref m);
        // 0xF is WM_PAINT. The drawing follows the base paint so that it lands on top.
        if (m.Msg != 0xF || !IsHandleCreated) return;
        using (var g = Graphics.FromHwnd(Handle))
        using (var fill = new SolidBrush(StudioTheme.Card))
        {
            g.FillRectangle(fill, Width - 23, 1, 22, Height - 2);
            using (var p = new Pen(StudioTheme.Muted, 1.5f))
                g.DrawLines(p, new Point[] {
                    new Point(Width - 16, Height / 2 - 2), new Point(Width - 12, Height / 2 + 2), new Point(Width - 8, Height / 2 - 2) });
            using (var p = new Pen(StudioTheme.Border)) g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
        }
    }
}
