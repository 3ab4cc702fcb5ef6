// Part of the stand-in for the Unity engine (not the engine itself): vectors, rotations,
// matrices, rectangles, bounds and Mathf, with Unity's conventions (Euler angles in degrees,
// applied Z, then X, then Y; == on vectors is approximate, Equals exact).
using System;

namespace UnityEngine {

    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }

        // As Unity: equal when closer than 1e-5.
        public static bool operator ==(Vector2 a, Vector2 b) {
            float dx = a.x - b.x, dy = a.y - b.y;
            return dx * dx + dy * dy < Mathf.kEpsilonSq;
        }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector2 && x.Equals(((Vector2)o).x) && y.Equals(((Vector2)o).y); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public static Vector3 Max(Vector3 a, Vector3 b) {
            return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        // As Unity: equal when closer than 1e-5.
        public static bool operator ==(Vector3 a, Vector3 b) {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return dx * dx + dy * dy + dz * dz < Mathf.kEpsilonSq;
        }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) {
            if(!(o is Vector3))
                return false;
            var v = (Vector3)o;
            return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
        }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
    }

    public struct Quaternion {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        // Unity order: rotate about Z, then X, then Y (q = qy * qx * qz).
        public static Quaternion Euler(float x, float y, float z) {
            double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
            double sx = Math.Sin(hx), cx = Math.Cos(hx), sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }
        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        // Each angle in [0, 360).
        public Vector3 eulerAngles {
            get {
                double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
                double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
                double m12 = 2 * (qy * qz - qx * qw), m02 = 2 * (qx * qz + qy * qw), m22 = 1 - 2 * (qx * qx + qy * qy);
                double cosX = Math.Sqrt(m02 * m02 + m22 * m22);
                double ex = Math.Atan2(-m12, cosX), ey = Math.Atan2(m02, m22);
                double ez = Math.Atan2(2 * (qx * qy + qz * qw), 1 - 2 * (qx * qx + qz * qz));
                return new Vector3(Degrees360(ex), Degrees360(ey), Degrees360(ez));
            }
        }

        static float Degrees360(double radians) {
            double d = radians * 180.0 / Math.PI % 360.0;
            if(d < 0)
                d += 360.0;
            float f = (float)d;
            return f >= 360f ? 0f : f;
        }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion operator *(Quaternion a, Quaternion b) {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
                (xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
                (xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
        }
    }

    // Row-major 4x4 matrix acting on column vectors, as Unity's.
    public struct Matrix4x4 {
        /// <summary>
        /// The elements are private in this stub, while Unity's Matrix4x4 exposes m00 through m33
        /// as public fields that can be read and written.
        /// </summary>
        float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

        Matrix4x4(double[] a) {
            m00 = (float)a[0]; m01 = (float)a[1]; m02 = (float)a[2]; m03 = (float)a[3];
            m10 = (float)a[4]; m11 = (float)a[5]; m12 = (float)a[6]; m13 = (float)a[7];
            m20 = (float)a[8]; m21 = (float)a[9]; m22 = (float)a[10]; m23 = (float)a[11];
            m30 = (float)a[12]; m31 = (float)a[13]; m32 = (float)a[14]; m33 = (float)a[15];
        }

        double[] ToArray() {
            return new double[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
            Vector3 cx = q * new Vector3(s.x, 0f, 0f), cy = q * new Vector3(0f, s.y, 0f), cz = q * new Vector3(0f, 0f, s.z);
            return new Matrix4x4(new double[] {
                cx.x, cy.x, cz.x, pos.x,
                cx.y, cy.y, cz.y, pos.y,
                cx.z, cy.z, cz.z, pos.z,
                0, 0, 0, 1 });
        }

        // Gauss-Jordan with partial pivoting; a singular matrix gives all zeros, as in Unity.
        public Matrix4x4 inverse {
            get {
                double[] a = ToArray(), r = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
                for(int c = 0; c < 4; c++) {
                    int p = c;
                    for(int i = c + 1; i < 4; i++)
                        if(Math.Abs(a[i * 4 + c]) > Math.Abs(a[p * 4 + c]))
                            p = i;
                    if(Math.Abs(a[p * 4 + c]) < 1e-12)
                        return new Matrix4x4(new double[16]);
                    for(int k = 0; k < 4; k++) {
                        double t = a[c * 4 + k]; a[c * 4 + k] = a[p * 4 + k]; a[p * 4 + k] = t;
                        t = r[c * 4 + k]; r[c * 4 + k] = r[p * 4 + k]; r[p * 4 + k] = t;
                    }
                    double d = a[c * 4 + c];
                    for(int k = 0; k < 4; k++) {
                        a[c * 4 + k] /= d;
                        r[c * 4 + k] /= d;
                    }
                    for(int i = 0; i < 4; i++) {
                        double f = a[i * 4 + c];
                        if(i == c || f == 0)
                            continue;
                        for(int k = 0; k < 4; k++) {
                            a[i * 4 + k] -= f * a[c * 4 + k];
                            r[i * 4 + k] -= f * r[c * 4 + k];
                        }
                    }
                }
                return new Matrix4x4(r);
            }
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
            double[] x = a.ToArray(), y = b.ToArray(), r = new double[16];
            for(int i = 0; i < 4; i++)
                for(int j = 0; j < 4; j++)
                    for(int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix4x4(r);
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }
    }

    public struct Rect {
        float _x, _y, _width, _height;

        public Rect(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }

        public float x { get { return _x; } set { _x = value; } }
        public float y { get { return _y; } set { _y = value; } }
        /// <summary>
        /// Width and height are read-only here; Unity's Rect lets both be set. In this stub, size
        /// and xMax/yMax are the only ways to resize.
        /// </summary>
        public float width { get { return _width; } }
        public float height { get { return _height; } }
        /// <summary>
        /// Center and min are read-only here; in Unity both have setters, which move the rectangle
        /// or its near corner.
        /// </summary>
        public Vector2 center { get { return new Vector2(_x + _width / 2f, _y + _height / 2f); } }
        public Vector2 min { get { return new Vector2(_x, _y); } }
        public Vector2 position { get { return new Vector2(_x, _y); } set { _x = value.x; _y = value.y; } }
        public Vector2 size { get { return new Vector2(_width, _height); } set { _width = value.x; _height = value.y; } }
        /// <summary>
        /// Read-only here; in Unity, setting xMin or yMin moves the near edge and keeps the far
        /// edge by changing the size.
        /// </summary>
        public float xMin { get { return _x; } }
        public float yMin { get { return _y; } }
        // As Unity: setting the far edge keeps the near edge and changes the size.
        public float xMax { get { return _x + _width; } set { _width = value - _x; } }
        public float yMax { get { return _y + _height; } set { _height = value - _y; } }
    }

    public struct Bounds {
        Vector3 _center, _extents;

        public Bounds(Vector3 center, Vector3 size) { _center = center; _extents = size * 0.5f; }

        /// <summary>
        /// All four are read-only in this stub, while Unity's Bounds lets center, size, min and max
        /// be set; here a box changes only by building a new one.
        /// </summary>
        public Vector3 center { get { return _center; } }
        public Vector3 size { get { return _extents * 2f; } }
        public Vector3 min { get { return _center - _extents; } }
        public Vector3 max { get { return _center + _extents; } }
    }

    public static class Mathf {
        // The smallest positive float (Unity's value where denormals are kept, as in .NET).
        public static readonly float Epsilon = float.Epsilon;
        // Squared tolerance of Unity's approximate == on vectors and colours.
        internal const float kEpsilonSq = 1e-5f * 1e-5f;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        // Math.Round: halves go to the even neighbour, as in Unity.
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    }
}
