/*
 * Holds one quad's point and texture-coordinate arrays, plus a two-sided flag.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO.Compression;
using System.Web.Script.Serialization;

class ModelQuad { public float[] Points,UV; public bool DoubleSided; }
