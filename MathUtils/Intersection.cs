using Microsoft.DirectX;

namespace MathUtils
{
    public class Intersection
    {
        /// <summary>
        /// Intersects a ray with the triangle (v0, v1, v2). u and v receive the edges v1 - v0 and
        /// v2 - v0, distance the ray parameter where the ray meets the triangle's plane (a distance
        /// when the direction is normalized), and point where it meets that plane.
        /// </summary>
        /// <returns>True when that point lies inside the triangle or on an edge, and not behind the
        /// origin; false for a ray parallel to the plane.</returns>
        public static bool RayTriangle(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 origin, Vector3 direction, ref Vector3 u, ref Vector3 v, ref float distance, ref Vector3 point)
        {
            u = v1 - v0;
            v = v2 - v0;
            Vector3 normal = Vector3.Cross(u, v);
            float denominator = Vector3.Dot(normal, direction);
            if (denominator == 0)
                return false;

            distance = Vector3.Dot(normal, v0 - origin) / denominator;
            if (distance < 0)
                return false;
            point = origin + direction * distance;

            // Barycentric coordinates of the point: s along u, t along v.
            Vector3 w = point - v0;
            float uu = Vector3.Dot(u, u), uv = Vector3.Dot(u, v), vv = Vector3.Dot(v, v);
            float wu = Vector3.Dot(w, u), wv = Vector3.Dot(w, v);
            float d = uv * uv - uu * vv;
            float s = (uv * wv - vv * wu) / d;
            float t = (uv * wu - uu * wv) / d;
            return s >= 0 && t >= 0 && s + t <= 1;
        }
    }
}
