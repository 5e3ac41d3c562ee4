// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): the matrices the game calls, built for
// real for row vectors in a left-handed system. It is not Microsoft's library.
using System;

namespace Microsoft.DirectX
{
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

        /// <summary>
        /// View matrix of an eye at cameraPosition looking at cameraTarget.
        /// </summary>
        public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 zAxis = cameraTarget - cameraPosition;
            zAxis.Normalize();
            Vector3 xAxis = Vector3.Cross(cameraUpVector, zAxis);
            xAxis.Normalize();
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);

            Matrix m = Identity;
            m.M11 = xAxis.X; m.M12 = yAxis.X; m.M13 = zAxis.X;
            m.M21 = xAxis.Y; m.M22 = yAxis.Y; m.M23 = zAxis.Y;
            m.M31 = xAxis.Z; m.M32 = yAxis.Z; m.M33 = zAxis.Z;
            m.M41 = -Vector3.Dot(xAxis, cameraPosition);
            m.M42 = -Vector3.Dot(yAxis, cameraPosition);
            m.M43 = -Vector3.Dot(zAxis, cameraPosition);
            return m;
        }

        /// <summary>
        /// Projection matrix from a vertical field of view; depth runs from 0 at znearPlane to 1
        /// at zfarPlane.
        /// </summary>
        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float yScale = 1 / (float)Math.Tan(fieldOfViewY / 2);
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = zfarPlane / (zfarPlane - znearPlane);
            m.M34 = 1;
            m.M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane);
            return m;
        }

        /// <summary>
        /// Rotation by angle radians about axis, clockwise when looking from the axis's tip
        /// towards the origin.
        /// </summary>
        public static Matrix RotationAxis(Vector3 axisRotation, float angle)
        {
            Vector3 a = axisRotation;
            a.Normalize();
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1 - c;

            Matrix m = Identity;
            m.M11 = t * a.X * a.X + c;       m.M12 = t * a.X * a.Y + s * a.Z; m.M13 = t * a.X * a.Z - s * a.Y;
            m.M21 = t * a.X * a.Y - s * a.Z; m.M22 = t * a.Y * a.Y + c;       m.M23 = t * a.Y * a.Z + s * a.X;
            m.M31 = t * a.X * a.Z + s * a.Y; m.M32 = t * a.Y * a.Z - s * a.X; m.M33 = t * a.Z * a.Z + c;
            return m;
        }
    }
}
