using System;
using UnityEngine;

namespace BelnoFen.Utility
{
    /// <summary>
    /// Time and geometry helpers. Time is the device UTC clock read once and then advanced by the
    /// engine's real-time counter.
    /// </summary>
    public static class MyUtils
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static long startTime = -1;
        private static float startRealtime;

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long getTime()
        {
            if (startTime < 0)
            {
                startTime = (long)(DateTime.UtcNow - epoch).TotalMilliseconds;
                startRealtime = Time.realtimeSinceStartup;
            }
            return startTime + (long)((Time.realtimeSinceStartup - startRealtime) * 1000);
        }

        public static long getTimeSec()
        {
            return getTime() / 1000;
        }

        /// <summary>
        /// Signed angle in degrees from a to b measured around axis.
        /// </summary>
        public static float AngleAroundAxis(Vector3 a, Vector3 b, Vector3 axis)
        {
            a = a - Vector3.Project(a, axis);
            b = b - Vector3.Project(b, axis);
            float angle = Vector3.Angle(a, b);
            return Vector3.Dot(axis, Vector3.Cross(a, b)) < 0 ? -angle : angle;
        }

        /// <summary>
        /// Random offset on the XZ plane whose length lies between min and max.
        /// </summary>
        public static Vector3 GetRandomPoint(float min, float max)
        {
            float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2);
            float dist = UnityEngine.Random.Range(min, max);
            return new Vector3(Mathf.Cos(angle) * dist, 0, Mathf.Sin(angle) * dist);
        }

        /// <summary>
        /// Even-odd test of p against the polygon on the XZ plane.
        /// </summary>
        public static bool PointInPoligon(Vector3 p, Vector3[] polygon)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                Vector3 a = polygon[i];
                Vector3 b = polygon[j];
                if ((a.z > p.z) != (b.z > p.z) && p.x < (b.x - a.x) * (p.z - a.z) / (b.z - a.z) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Squared distance on the XZ plane.
        /// </summary>
        public static float getDistanceXZ(this Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dz = a.z - b.z;
            return dx * dx + dz * dz;
        }
    }
}
