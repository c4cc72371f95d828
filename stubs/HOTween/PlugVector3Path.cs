// Small replacement of HOTween written from the game's callers: the curved Vector3 path plugin.
using System;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
    public enum PathType { Curved }

    /// <summary>A smooth (Catmull-Rom) curve through absolute points, eased on its own.</summary>
    public class PlugVector3Path
    {
        readonly Vector3[] points;
        internal readonly EaseType ease;

        // The game passes absolute points with its start position first, so they are used as given.
        public PlugVector3Path(Vector3[] points, EaseType easeType, bool relative, PathType pathType)
        {
            this.points = points;
            ease = easeType;
        }

        internal Vector3 GetPoint(float t)
        {
            int n = points.Length;
            if (n == 1) return points[0];
            float f = Math.Clamp(t, 0f, 1f) * (n - 1);
            int i = Math.Min((int)f, n - 2);
            float u = f - i;
            Vector3 p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, n - 1)];
            return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (u * u)
                + (p1 * 3f - p0 - p2 * 3f + p3) * (u * u * u)) * 0.5f;
        }
    }
}
