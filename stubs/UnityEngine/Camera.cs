// Stand-in for Unity's engine (UnityEngine.Camera), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        SolidColor = 2,
    }

    /// <summary>
    /// An orthographic camera looking along its transform's forward axis; it draws nothing. Viewport
    /// points run from (0, 0) at the lower left to (1, 1) at the upper right of its view, whose height
    /// is twice orthographicSize and whose width follows the screen's aspect and the camera's rect.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public CameraClearFlags clearFlags;
        public Color backgroundColor;
        public float depth;

        /// <summary>The first enabled camera tagged MainCamera on an active object, else the first enabled one.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Component c in EngineScene.engineComponents)
                {
                    if (c is Camera camera && camera.enabled && !camera.isDestroyed && camera.owner.activeInHierarchy)
                    {
                        if (camera.owner.tag == "MainCamera")
                        {
                            return camera;
                        }
                        first = first ?? camera;
                    }
                }
                return first;
            }
        }

        private float aspect
        {
            get { return Screen.width * rect.width / (Screen.height * rect.height); }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float height = 2f * orthographicSize;
            return new Vector3(local.x / (height * aspect) + 0.5f, local.y / height + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float height = 2f * orthographicSize;
            Vector3 local = new Vector3((position.x - 0.5f) * height * aspect, (position.y - 0.5f) * height, position.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }
    }

    /// <summary>A rectangle from (x, y) of the given width and height.</summary>
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>The screen the game would fill: 1920 by 1080 pixels.</summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }
}
