// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core): the math types the game uses, computed for real.
using System;
using System.Numerics;

namespace Sce.PlayStation.Core
{
    public static class FMath
    {
        public const float PI = MathF.PI;

        public static float Abs(float x)
        {
            return MathF.Abs(x);
        }

        public static float Atan2(float y, float x)
        {
            return MathF.Atan2(y, x);
        }
    }

    /// <summary>
    /// A 4x4 matrix for column vectors: Transform(m, v) is m * v, and a * b applies b first.
    /// </summary>
    public struct Matrix4
    {
        // System.Numerics works with row vectors, so this holds the transpose of the matrix.
        private Matrix4x4 m_transposed;

        private Matrix4(Matrix4x4 transposed)
        {
            m_transposed = transposed;
        }

        public static Matrix4 Identity
        {
            get { return new Matrix4(Matrix4x4.Identity); }
        }

        public bool Equals(Matrix4 other)
        {
            return m_transposed.Equals(other.m_transposed);
        }

        public static Matrix4 Translation(Vector3 translation)
        {
            return new Matrix4(Matrix4x4.CreateTranslation(translation.X, translation.Y, translation.Z));
        }

        public static Matrix4 RotationZ(float radians)
        {
            return new Matrix4(Matrix4x4.CreateRotationZ(radians));
        }

        /// <summary>
        /// Orthographic projection to clip space -1..1 on all three axes, the eye looking down -z.
        /// </summary>
        public static Matrix4 Ortho(float left, float right, float bottom, float top, float near, float far)
        {
            Matrix4x4 m = Matrix4x4.Identity;
            m.M11 = 2.0f / (right - left);
            m.M22 = 2.0f / (top - bottom);
            m.M33 = -2.0f / (far - near);
            m.M41 = -(right + left) / (right - left);
            m.M42 = -(top + bottom) / (top - bottom);
            m.M43 = -(far + near) / (far - near);
            return new Matrix4(m);
        }

        /// <summary>
        /// View matrix of an eye at eye looking at center, with up as the upward direction.
        /// </summary>
        public static Matrix4 LookAt(Vector3 eye, Vector3 center, Vector3 up)
        {
            System.Numerics.Vector3 e = new System.Numerics.Vector3(eye.X, eye.Y, eye.Z);
            System.Numerics.Vector3 c = new System.Numerics.Vector3(center.X, center.Y, center.Z);
            System.Numerics.Vector3 u = new System.Numerics.Vector3(up.X, up.Y, up.Z);
            return new Matrix4(Matrix4x4.CreateLookAt(e, c, u));
        }

        public static Matrix4 operator *(Matrix4 a, Matrix4 b)
        {
            return new Matrix4(b.m_transposed * a.m_transposed);
        }

        public static Vector4 Transform(Matrix4 matrix, Vector4 vector)
        {
            System.Numerics.Vector4 v = System.Numerics.Vector4.Transform(
                new System.Numerics.Vector4(vector.X, vector.Y, vector.Z, vector.W), matrix.m_transposed);
            Vector4 result;
            result.X = v.X;
            result.Y = v.Y;
            result.Z = v.Z;
            result.W = v.W;
            return result;
        }
    }

    public struct Vector3
    {
        internal readonly float X;
        internal readonly float Y;
        internal readonly float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;
    }

    public struct Short2
    {
        public short X;
        public short Y;
    }

    public struct UByte4
    {
        public byte X;
        public byte Y;
        public byte Z;
        public byte W;
    }
}
