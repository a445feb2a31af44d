// Stand-in for the host's internal graphics layer (RobotStudio.API.Internal) and its modeling
// services (RobotStudio.Services.Modeling): render flags, box shapes and ray picking.
using System;
using ABB.Robotics.Math;

namespace RobotStudio.API.Internal
{
    [Flags]
    public enum GfxRenderFlags { None = 0, Disable = 1, NonDetectable = 2 }

    public interface IGfxGeoShape { }

    /// <summary>The shape of a part: a box in the part's own coordinates.</summary>
    public class GfxBox : IGfxGeoShape
    {
        public BoundingBox Box { get; }
        public GfxBox(BoundingBox box) { Box = box; }
    }

    public class GfxNode
    {
        public GfxRenderFlags RenderFlags { get; }
        public object Shape { get; }
        public Matrix4 GlobalMatrix { get; }

        public GfxNode(GfxRenderFlags flags, object shape, Matrix4 globalMatrix)
        {
            RenderFlags = flags; Shape = shape; GlobalMatrix = globalMatrix;
        }
    }

    public interface IGfxObject
    {
        GfxNode Gfx { get; }
    }

    public static class APIAssert
    {
        public static void IsNotNull(object value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
        }
    }

    public static class ApiServices
    {
        public static GraphicsServices Graphics { get; } = new GraphicsServices();
    }

    public class GraphicsServices
    {
        public GfxCollisionDetector CollisionDetector { get; } = new GfxCollisionDetector();
    }

    public class GfxCollisionDetector
    {
        /// <summary>First point where the ray meets the shape widened by the radius; the ints give the axis of the face entered (-1 from inside) and 0.</summary>
        public bool IntersectRay(IGfxGeoShape shape, Matrix4 globalMatrix, Ray ray, double radius, out Vector3 hitPoint, out int face, out int triangle)
        {
            hitPoint = Vector3.ZeroVector;
            face = -1;
            triangle = 0;
            if (!(shape is GfxBox box)) return false;
            Matrix4 toLocal = globalMatrix.Inverse();
            Ray local = new Ray(toLocal.MultiplyPoint(ray.Origin), toLocal.MultiplyVector(ray.Direction));
            BoundingBox b = radius > 0 ? box.Box.Expand(radius) : box.Box;
            double t = b.Entry(local);
            if (t < 0) return false;
            hitPoint = ray.Origin + ray.Direction * t;
            if (t > 0)
            {
                Vector3 p = local.Origin + local.Direction * t, lo = b.min, hi = b.max;
                face = Math.Abs(p.x - lo.x) < 1e-9 || Math.Abs(p.x - hi.x) < 1e-9 ? 0 : Math.Abs(p.y - lo.y) < 1e-9 || Math.Abs(p.y - hi.y) < 1e-9 ? 1 : 2;
            }
            return true;
        }
    }
}

namespace RobotStudio.Services.Modeling.BuiltIn
{
    /// <summary>Marks a change the host keeps out of the undo history; the stand-in has no undo history to keep it out of.</summary>
    public sealed class TransientChange : IDisposable
    {
        public object Target { get; }
        public TransientChange(object target) { Target = target; }
        public void Dispose() { }
    }
}
