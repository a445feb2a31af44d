// Stand-in for the host's math library (ABB.Robotics.Math): vectors, 4x4 poses, rays and
// axis-aligned boxes, with only the members that the gripper, its tests and the example call.
using System;

namespace ABB.Robotics.Math
{
    public struct Vector3
    {
        public double x, y, z;

        public Vector3(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 ZeroVector => new Vector3(0, 0, 0);

        public Vector3 Add(Vector3 v) => this + v;
        public double Length() => System.Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, double f) => new Vector3(a.x * f, a.y * f, a.z * f);

        internal double this[int i] => i == 0 ? x : i == 1 ? y : z;
    }

    /// <summary>Affine pose, row major; new Matrix4() is the zero matrix.</summary>
    public struct Matrix4
    {
        private readonly double[] m;

        private Matrix4(double[] values) { m = values; }

        /// <summary>A pure translation.</summary>
        public Matrix4(Vector3 translation) : this(Identity.m)
        {
            m[3] = translation.x; m[7] = translation.y; m[11] = translation.z;
        }

        private double At(int r, int c) => m == null ? 0 : m[r * 4 + c];

        public static Matrix4 Identity => new Matrix4(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        public Vector3 Translation => new Vector3(At(0, 3), At(1, 3), At(2, 3));

        public static Matrix4 operator *(Matrix4 a, Matrix4 b)
        {
            double[] r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a.At(i, k) * b.At(k, j);
            return new Matrix4(r);
        }

        public Vector3 MultiplyPoint(Vector3 p) => new Vector3(
            At(0, 0) * p.x + At(0, 1) * p.y + At(0, 2) * p.z + At(0, 3),
            At(1, 0) * p.x + At(1, 1) * p.y + At(1, 2) * p.z + At(1, 3),
            At(2, 0) * p.x + At(2, 1) * p.y + At(2, 2) * p.z + At(2, 3));

        public Vector3 MultiplyVector(Vector3 v) => MultiplyPoint(v) - Translation;

        /// <summary>Inverse of an affine pose (3x3 part by cofactors).</summary>
        public Matrix4 Inverse()
        {
            double a = At(0, 0), b = At(0, 1), c = At(0, 2), d = At(1, 0), e = At(1, 1), f = At(1, 2), g = At(2, 0), h = At(2, 1), k = At(2, 2);
            double det = a * (e * k - f * h) - b * (d * k - f * g) + c * (d * h - e * g);
            if (det == 0) throw new InvalidOperationException("Matrix4 is singular");
            double[] r = {
                (e * k - f * h) / det, (c * h - b * k) / det, (b * f - c * e) / det, 0,
                (f * g - d * k) / det, (a * k - c * g) / det, (c * d - a * f) / det, 0,
                (d * h - e * g) / det, (b * g - a * h) / det, (a * e - b * d) / det, 0,
                0, 0, 0, 1 };
            Matrix4 inv = new Matrix4(r);
            Vector3 t = inv.MultiplyPoint(Translation);
            r[3] = -t.x; r[7] = -t.y; r[11] = -t.z;
            return inv;
        }
    }

    public struct Ray
    {
        public Vector3 Origin, Direction;

        public Ray(Vector3 origin, Vector3 direction) { Origin = origin; Direction = direction; }
    }

    /// <summary>Axis-aligned box; the default box is not valid.</summary>
    public struct BoundingBox
    {
        public Vector3 min, max;
        private readonly bool set;

        public BoundingBox(Vector3 min, Vector3 max) { this.min = min; this.max = max; set = true; }

        public bool IsValid() => set && min.x <= max.x && min.y <= max.y && min.z <= max.z;

        public BoundingBox Expand(double distance)
        {
            Vector3 d = new Vector3(distance, distance, distance);
            return new BoundingBox(min - d, max + d);
        }

        /// <summary>Smallest box holding both; an invalid box adds nothing.</summary>
        public BoundingBox Union(BoundingBox other)
        {
            if (!other.IsValid()) return this;
            if (!IsValid()) return other;
            return new BoundingBox(
                new Vector3(System.Math.Min(min.x, other.min.x), System.Math.Min(min.y, other.min.y), System.Math.Min(min.z, other.min.z)),
                new Vector3(System.Math.Max(max.x, other.max.x), System.Math.Max(max.y, other.max.y), System.Math.Max(max.z, other.max.z)));
        }

        /// <summary>Box around this box posed by the matrix.</summary>
        public BoundingBox Transformed(Matrix4 pose)
        {
            if (!IsValid()) return this;
            BoundingBox r = default;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = pose.MultiplyPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
                r = r.Union(new BoundingBox(p, p));
            }
            return r;
        }

        public bool Overlaps(BoundingBox o) => IsValid() && o.IsValid() &&
            min.x <= o.max.x && o.min.x <= max.x && min.y <= o.max.y && o.min.y <= max.y && min.z <= o.max.z && o.min.z <= max.z;

        public bool Intersects(Ray ray) => Entry(ray) >= 0;

        /// <summary>Ray parameter where the ray enters the box (0 when it starts inside), -1 when it misses.</summary>
        public double Entry(Ray ray)
        {
            if (!IsValid()) return -1;
            double tMin = 0, tMax = double.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                double o = ray.Origin[i], d = ray.Direction[i], lo = min[i], hi = max[i];
                if (System.Math.Abs(d) < 1e-15)
                {
                    if (o < lo || o > hi) return -1;
                    continue;
                }
                double t1 = (lo - o) / d, t2 = (hi - o) / d;
                tMin = System.Math.Max(tMin, System.Math.Min(t1, t2));
                tMax = System.Math.Min(tMax, System.Math.Max(t1, t2));
                if (tMin > tMax) return -1;
            }
            return tMin;
        }
    }
}
