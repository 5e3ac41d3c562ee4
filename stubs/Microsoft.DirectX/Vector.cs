// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): the vector math the game calls, done for
// real in Direct3D's left-handed, row-vector conventions. It is not Microsoft's library.
using System;

namespace Microsoft.DirectX
{
    public struct Vector2
    {
        public float X;
        public float Y;
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3 operator *(Vector3 v, float s)
        {
            return new Vector3(v.X * s, v.Y * s, v.Z * s);
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// Makes the vector unit length; a zero vector stays zero.
        /// </summary>
        public void Normalize()
        {
            float length = Length();
            if (length > 0)
                Scale(1 / length);
        }

        public void Scale(float s)
        {
            X *= s;
            Y *= s;
            Z *= s;
        }

        /// <summary>
        /// Multiplies the row vector (X, Y, Z, 1) by the matrix and divides by the resulting w.
        /// </summary>
        public void TransformCoordinate(Matrix m)
        {
            float x = X * m.M11 + Y * m.M21 + Z * m.M31 + m.M41;
            float y = X * m.M12 + Y * m.M22 + Z * m.M32 + m.M42;
            float z = X * m.M13 + Y * m.M23 + Z * m.M33 + m.M43;
            float w = X * m.M14 + Y * m.M24 + Z * m.M34 + m.M44;
            X = x / w;
            Y = y / w;
            Z = z / w;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }
    }
}
