// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX / Microsoft.DirectX.Direct3D), written for
// this project; it draws nothing. Vectors and matrices with Direct3D's conventions: row vectors
// (v * M) and left-handed projections.
using System;

namespace Microsoft.DirectX
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator *(Vector2 v, float s) { return new Vector2(v.X * s, v.Y * s); }
        public static Vector2 operator *(float s, Vector2 v) { return v * s; }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Empty { get { return new Vector3(); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
        public static Vector3 operator *(Vector3 v, float s) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }
        public static Vector3 operator *(float s, Vector3 v) { return v * s; }
        public static Vector3 operator /(Vector3 v, float s) { return new Vector3(v.X / s, v.Y / s, v.Z / s); }

        public float LengthSq() { return X * X + Y * Y + Z * Z; }
        public float Length() { return (float)Math.Sqrt(LengthSq()); }

        /// <summary>Makes this vector unit length; a zero vector stays zero.</summary>
        public void Normalize() { this = Normalize(this); }

        public static Vector3 Normalize(Vector3 v)
        {
            float length = v.Length();
            return length > 0 ? v / length : new Vector3();
        }

        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        /// <summary>(X, Y, Z, 1) * m.</summary>
        public static Vector4 Transform(Vector3 v, Matrix m)
        {
            return Vector4.Transform(new Vector4(v.X, v.Y, v.Z, 1), m);
        }

        /// <summary>(X, Y, Z, 1) * m, divided by the resulting w.</summary>
        public static Vector3 TransformCoordinate(Vector3 v, Matrix m)
        {
            Vector4 r = Transform(v, m);
            return new Vector3(r.X / r.W, r.Y / r.W, r.Z / r.W);
        }

        public void TransformCoordinate(Matrix m) { this = TransformCoordinate(this, m); }

        /// <summary>(X, Y, Z, 0) * m: the rotation and scale only, no translation.</summary>
        public static Vector3 TransformNormal(Vector3 v, Matrix m)
        {
            return new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public static Vector4 operator *(Vector4 v, float s) { return new Vector4(v.X * s, v.Y * s, v.Z * s, v.W * s); }
        public static Vector4 operator *(float s, Vector4 v) { return v * s; }

        public static Vector4 Transform(Vector4 v, Matrix m)
        {
            return new Vector4(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + v.W * m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + v.W * m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + v.W * m.M43,
                v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + v.W * m.M44);
        }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity
        {
            get
            {
                Matrix m = new Matrix();
                m.M11 = m.M22 = m.M33 = m.M44 = 1;
                return m;
            }
        }

        public static Matrix Translation(Vector3 v) { return Translation(v.X, v.Y, v.Z); }

        public static Matrix Translation(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M41 = x; m.M42 = y; m.M43 = z;
            return m;
        }

        public static Matrix Scaling(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M11 = x; m.M22 = y; m.M33 = z;
            return m;
        }

        // Rotations are clockwise when looking along the axis towards the origin (left-handed).
        public static Matrix RotationX(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            Matrix m = Identity;
            m.M22 = c; m.M23 = s;
            m.M32 = -s; m.M33 = c;
            return m;
        }

        public static Matrix RotationY(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            Matrix m = Identity;
            m.M11 = c; m.M13 = -s;
            m.M31 = s; m.M33 = c;
            return m;
        }

        public static Matrix RotationZ(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            Matrix m = Identity;
            m.M11 = c; m.M12 = s;
            m.M21 = -s; m.M22 = c;
            return m;
        }

        /// <summary>Maps view space to clip space: depth 0 at zn and 1 at zf, w = view z.</summary>
        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float yScale = (float)(1.0 / Math.Tan(fieldOfViewY / 2.0));
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = zfarPlane / (zfarPlane - znearPlane);
            m.M34 = 1;
            m.M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane);
            return m;
        }

        public static Matrix OrthoLH(float width, float height, float znearPlane, float zfarPlane)
        {
            Matrix m = Identity;
            m.M11 = 2 / width;
            m.M22 = 2 / height;
            m.M33 = 1 / (zfarPlane - znearPlane);
            m.M43 = znearPlane / (znearPlane - zfarPlane);
            return m;
        }

        public static Matrix OrthoOffCenterLH(float left, float right, float bottom, float top, float znearPlane, float zfarPlane)
        {
            Matrix m = Identity;
            m.M11 = 2 / (right - left);
            m.M22 = 2 / (top - bottom);
            m.M33 = 1 / (zfarPlane - znearPlane);
            m.M41 = (left + right) / (left - right);
            m.M42 = (top + bottom) / (bottom - top);
            m.M43 = znearPlane / (znearPlane - zfarPlane);
            return m;
        }

        /// <summary>View matrix of an eye at cameraPosition looking at cameraTarget (it lands on +z).</summary>
        public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normalize(cameraTarget - cameraPosition);
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            Matrix m = Identity;
            m.M11 = x.X; m.M12 = y.X; m.M13 = z.X;
            m.M21 = x.Y; m.M22 = y.Y; m.M23 = z.Y;
            m.M31 = x.Z; m.M32 = y.Z; m.M33 = z.Z;
            m.M41 = -Vector3.Dot(x, cameraPosition);
            m.M42 = -Vector3.Dot(y, cameraPosition);
            m.M43 = -Vector3.Dot(z, cameraPosition);
            return m;
        }

        public static Matrix Multiply(Matrix a, Matrix b)
        {
            float[,] x = a.ToArray(), y = b.ToArray();
            float[,] r = new float[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = x[i, 0] * y[0, j] + x[i, 1] * y[1, j] + x[i, 2] * y[2, j] + x[i, 3] * y[3, j];
            return FromArray(r);
        }

        public static Matrix operator *(Matrix a, Matrix b) { return Multiply(a, b); }

        /// <summary>The inverse, by Gauss-Jordan elimination with partial pivoting.</summary>
        public static Matrix Invert(Matrix source)
        {
            float[,] f = source.ToArray();
            double[,] a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++) a[i, j] = f[i, j];
                a[i, 4 + i] = 1;
            }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                    if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col])) pivot = row;
                if (a[pivot, col] == 0)
                    throw new InvalidOperationException("The matrix is singular and has no inverse.");
                for (int j = 0; j < 8; j++)
                {
                    double t = a[col, j]; a[col, j] = a[pivot, j]; a[pivot, j] = t;
                }
                double p = a[col, col];
                for (int j = 0; j < 8; j++) a[col, j] /= p;
                for (int row = 0; row < 4; row++)
                {
                    if (row == col || a[row, col] == 0) continue;
                    double k = a[row, col];
                    for (int j = 0; j < 8; j++) a[row, j] -= k * a[col, j];
                }
            }
            float[,] r = new float[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = (float)a[i, 4 + j];
            return FromArray(r);
        }

        float[,] ToArray()
        {
            return new float[,] {
                { M11, M12, M13, M14 }, { M21, M22, M23, M24 },
                { M31, M32, M33, M34 }, { M41, M42, M43, M44 } };
        }

        static Matrix FromArray(float[,] r)
        {
            Matrix m;
            m.M11 = r[0, 0]; m.M12 = r[0, 1]; m.M13 = r[0, 2]; m.M14 = r[0, 3];
            m.M21 = r[1, 0]; m.M22 = r[1, 1]; m.M23 = r[1, 2]; m.M24 = r[1, 3];
            m.M31 = r[2, 0]; m.M32 = r[2, 1]; m.M33 = r[2, 2]; m.M34 = r[2, 3];
            m.M41 = r[3, 0]; m.M42 = r[3, 1]; m.M43 = r[3, 2]; m.M44 = r[3, 3];
            return m;
        }
    }
}
