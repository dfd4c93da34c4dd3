// Stand-in for the Unity engine (not on this machine): camera, renderers and art assets. They keep
// their values and draw nothing; renderers tell when they come into and leave the main camera's view,
// and the main camera hands its scripts a blank image to filter once a frame (OnRenderImage).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public static Camera main
        {
            get
            {
                return Engine.objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                    .SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);
            }
        }
        /// <summary>
        /// Every camera works as orthographic here, while Unity also projects through a perspective
        /// camera's field of view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                               c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width,
                               ((p.y - c.y) / orthographicSize + 1) / 2 * Screen.height, p.z - c.z);
        }
        internal static void RenderImage()
        {
            Camera cam = main;
            if (cam == null) return;
            foreach (MonoBehaviour mb in cam.GetComponents<MonoBehaviour>().Where(b => b.enabled && !b.destroyed))
                Engine.Call(mb, "OnRenderImage", new RenderTexture(), new RenderTexture());
        }
        internal Rect View()
        {
            Vector3 c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Rect(c.x - w, c.y - h, 2 * w, 2 * h);
        }
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        internal bool visible;
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public Material material = new Material((Shader)null);
        public Color color = Color.white;
        internal virtual Vector2 Size() { return Vector2.one; }
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 size = Size();
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), 0));
            }
        }

        internal static void UpdateVisibility()
        {
            // Only the main camera counts here, while Unity counts any camera that renders the
            // object.
            Camera cam = Camera.main;
            foreach (Renderer r in Engine.objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Renderer>()).ToList())
            {
                bool now = false;
                if (cam != null && r.enabled)
                {
                    Rect view = cam.View();
                    Bounds b = r.bounds;
                    now = b.max.x >= view.xMin && b.min.x <= view.xMax && b.max.y >= view.yMin && b.min.y <= view.yMax;
                }
                if (now == r.visible) continue;
                r.visible = now;
                foreach (MonoBehaviour mb in r.GetComponents<MonoBehaviour>())
                    if (!mb.destroyed) Engine.Call(mb, now ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        internal override Vector2 Size() { return sprite != null ? sprite.size : Vector2.one; }
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class Sprite : Object
    {
        public Vector2 size = Vector2.one;
        public Texture2D texture;
        public Bounds bounds { get { return new Bounds(Vector3.zero, (Vector3)size); } }
    }

    public class Texture : Object
    {
        public int width, height;
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class RenderTexture : Texture { }

    public class Shader : Object
    {
        public bool isSupported = true;
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// The property name is ignored and every call sets color, where Unity sets only the named
        /// property.
        /// </summary>
        public void SetColor(string property, Color value) { color = value; }
        public void SetTexture(string property, Texture value) { mainTexture = value; }
    }

    public static class Graphics
    {
        /// <summary>
        /// Empty bodies copy nothing, unlike Unity, which draws source into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class SystemInfo { public static bool supportsImageEffects { get { return true; } } }
}
