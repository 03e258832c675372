/*
 * Refits an arbitrary quad model into a trapdoor's place in one block. It measures the model's
 * bounding box, normalises X and Z to 0..1 and squeezes Y to a thickness between 0.06 and 0.4. It
 * then lays the result flat at the bottom or top, or stands it on an edge when open, turned by the
 * facing from BlockPlacement.Read. The output is new double-sided quads with cloned UVs; null or
 * empty input is returned unchanged.
 */
using System.Linq;

internal static class ModelPlacement
{
    public static ModelQuad[] Trapdoor(ModelQuad[] model, string state)
    {
        if (model == null || model.Length == 0) return model;
        var min = new float[3];
        var max = new float[3];
        for (var axis = 0; axis < 3; axis++)
        {
            min[axis] = model.Min(q => Enumerable.Range(0, 4).Min(i => q.Points[i * 3 + axis]));
            max[axis] = model.Max(q => Enumerable.Range(0, 4).Max(i => q.Points[i * 3 + axis]));
        }
        // The 0.01 floors avoid dividing by zero for a model that is flat along an axis.
        var width = System.Math.Max(0.01f, max[0] - min[0]);
        var depth = System.Math.Max(0.01f, max[2] - min[2]);
        var thickness = System.Math.Min(0.4f, System.Math.Max(0.06f, max[1] - min[1]));
        // Any negative Direction is treated as 0.
        var direction = System.Math.Max(0, BlockPlacement.Read(state).Direction);
        var open = state.Contains("open=true");
        var top = state.Contains("half=top");
        return model.Select(q =>
        {
            var r = new ModelQuad { Points = new float[12], UV = (float[])q.UV.Clone(), DoubleSided = true };
            for (var i = 0; i < 4; i++)
            {
                float x = (q.Points[i * 3] - min[0]) / width;
                float y = (q.Points[i * 3 + 1] - min[1]) / System.Math.Max(0.01f, max[1] - min[1]) * thickness;
                float z = (q.Points[i * 3 + 2] - min[2]) / depth;
                float nx = x, ny = (top ? 1f - thickness : 0f) + y, nz = z;
                if (open)
                {
                    // When open, the model's depth becomes its height, flipped for the top half,
                    // and its thickness lies against one edge; direction 0 places it between
                    // z=1-thickness and z=1.
                    ny = top ? z : 1f - z;
                    if (direction == 0) { nx = x; nz = 1f - thickness + y; }
                    else if (direction == 1) { nx = thickness - y; nz = x; }
                    else if (direction == 2) { nx = 1f - x; nz = thickness - y; }
                    else { nx = 1f - thickness + y; nz = 1f - x; }
                }
                else if (direction == 1) { nx = 1f - z; nz = x; }
                else if (direction == 2) { nx = 1f - x; nz = 1f - z; }
                else if (direction == 3) { nx = z; nz = 1f - x; }
                r.Points[i * 3] = nx; r.Points[i * 3 + 1] = ny; r.Points[i * 3 + 2] = nz;
            }
            return r;
        }).ToArray();
    }
}
