// Stand-in for Unity's engine (UnityEngine.Gizmos), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    /// <summary>Editor drawing aids; nothing is drawn, the settings are only kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static Matrix4x4 matrix { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    /// <summary>A transformation matrix; only the identity is asked for, and nothing reads its numbers.</summary>
    public struct Matrix4x4
    {
        public static Matrix4x4 identity
        {
            get { return new Matrix4x4(); }
        }
    }
}
