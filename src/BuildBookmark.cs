/*
 * Named saved location, listed with its coordinates, or as "saved view" when it holds a camera.
 */
using System.Web.Script.Serialization;

internal class BuildBookmark
{
    public string Name;
    public int X, Y, Z;
    public CameraData Camera;
    public override string ToString() { return Name + (Camera == null ? "  ·  " + X + ", " + Y + ", " + Z : "  ·  saved view"); }
}
