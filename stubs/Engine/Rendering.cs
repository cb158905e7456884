// Stand-in for the engine's rendering and physics objects, kept plain: nothing is drawn. Cameras
// are orthographic (main by tag, screen and viewport conversions, onPostRender after each frame),
// sprites have bounds from their rect and pixels per unit, textures hold pixels (JPG through
// StbImageWriteSharp), and Physics/Physics2D raycasts test box colliders by layer mask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPostRender;

        /// <summary>
        /// Starts orthographic, unlike Unity's perspective default; the conversions below always
        /// use orthographic formulas whatever this flag holds.
        /// </summary>
        public float orthographicSize = 5;
        public bool orthographic = true;
        public float nearClipPlane = 0.3f;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public Color backgroundColor = Color.black;
        public RenderTexture targetTexture;

        public static Camera main
            => Engine.SceneObjects().Where(go => go.activeInHierarchy && go.tag == "MainCamera")
                .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        private float PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private float PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => PixelWidth / PixelHeight;

        /// <summary>
        /// Rotation is ignored and z is just added to the camera's z, unlike Unity's real
        /// projection: with size 5, aspect 0.5625 and the camera at the origin, viewport (1, 1)
        /// gives (2.8125, 5).
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(center.x + (position.x * 2 - 1) * orthographicSize * aspect,
                center.y + (position.y * 2 - 1) * orthographicSize, center.z + position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
            => ViewportToWorldPoint(new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z));

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(((position.x - center.x) / (orthographicSize * aspect) + 1) / 2 * PixelWidth,
                ((position.y - center.y) / orthographicSize + 1) / 2 * PixelHeight, position.z - center.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
            => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);

        /// <summary>
        /// Nothing is drawn: each enabled camera on an active object only raises onPostRender, with
        /// no image behind it.
        /// </summary>
        internal static void RenderAll()
        {
            foreach (GameObject go in Engine.SceneObjects().Where(g => g.activeInHierarchy))
            foreach (Camera camera in go.GetComponents<Camera>())
                if (camera.enabled) onPostRender?.Invoke(camera);
        }

        internal static void ClearCallbacks() => onPostRender = null;
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only Default and UI are known until Define adds more; Unity's other built-in layers,
        /// such as Ignore Raycast, give -1 here.
        /// </summary>
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0, ["UI"] = 5 };

        /// <summary>The driver's setting: a layer that the project defines.</summary>
        public static void Define(string layerName, int layer) => layers[layerName] = layer;

        public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out int layer) ? layer : -1;

        public static int GetMask(params string[] layerNames)
            => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);

        internal bool Contains(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)) - (Vector3)offset;
            return Mathf.Abs(local.x) <= size.x / 2 && Mathf.Abs(local.y) <= size.y / 2;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics
    {
        /// <summary>Tests the ray against every box collider on the masked layers; the nearest hit wins.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.MaxValue;
            foreach (GameObject go in Engine.SceneObjects().Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0))
            foreach (BoxCollider box in go.GetComponents<BoxCollider>())
            {
                Vector3 scale = box.transform.lossyScale;
                Vector3 center = box.transform.TransformPoint(box.center);
                Vector3 half = Vector3.Scale(box.size, scale) / 2;
                // Only the box face toward negative z is tested and box rotation is ignored, so a
                // ray with no z component finds nothing, unlike Unity's full 3D test.
                if (Mathf.Abs(ray.direction.z) < 1e-6f) continue;
                float distance = (center.z - half.z - ray.origin.z) / ray.direction.z;
                if (distance < 0) distance = 0;
                Vector3 at = ray.origin + ray.direction * distance;
                if (distance > maxDistance || Mathf.Abs(at.x - center.x) > Mathf.Abs(half.x) || Mathf.Abs(at.y - center.y) > Mathf.Abs(half.y)) continue;
                if (distance >= best) continue;
                best = distance;
                hitInfo = new RaycastHit { collider = box, distance = distance, point = at };
            }
            return hitInfo.collider != null;
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // Points are sampled every 0.05 units instead of cast exactly as in Unity: a distance
            // of 1 tests 21 points from 0 to 1, a zero direction tests only the origin, and the
            // hit carries only the collider.
            Vector2 step = direction.magnitude > 1e-6f ? direction.normalized * 0.05f : Vector2.zero;
            int steps = step == Vector2.zero ? 1 : (int)(distance / 0.05f) + 1;
            var boxes = Engine.SceneObjects().Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
                .SelectMany(g => g.GetComponents<BoxCollider2D>()).Where(b => b.enabled).ToList();
            for (int i = 0; i < steps; i++)
            {
                BoxCollider2D hit = boxes.FirstOrDefault(b => b.Contains(origin + step * i));
                if (hit != null) return new RaycastHit2D { collider = hit };
            }
            return default;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
        }

        /// <summary>Copies from the active render texture; the stand-in draws nothing, so it holds its clear colour.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color fill = RenderTexture.active != null ? RenderTexture.active.clearColor : Color.black;
            for (int y = 0; y < (int)source.height && y + destY < height; y++)
            for (int x = 0; x < (int)source.width && x + destX < width; x++)
                pixels[(y + destY) * width + x + destX] = fill;
        }

        /// <summary>
        /// Does nothing: the pixels live only in the array, whereas Unity uploads them to the GPU
        /// here.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToJPG(int quality)
        {
            var rgb = new byte[width * height * 3];
            for (int i = 0; i < pixels.Length; i++)
            {
                int row = height - 1 - i / width, at = (row * width + i % width) * 3;
                rgb[at] = (byte)(Mathf.Clamp01(pixels[i].r) * 255);
                rgb[at + 1] = (byte)(Mathf.Clamp01(pixels[i].g) * 255);
                rgb[at + 2] = (byte)(Mathf.Clamp01(pixels[i].b) * 255);
            }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(rgb, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
            return stream.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        internal Color clearColor = Color.black;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "Sprite" };
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        /// <summary>
        /// Every renderer but SpriteRenderer reports a zero-size box at its position, unlike Unity,
        /// which bounds the mesh it draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public SpriteDrawMode drawMode;
        public Vector2 size = new Vector2(1, 1);

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = sprite.bounds;
                Vector3 scale = transform.lossyScale;
                Vector3 size = drawMode == SpriteDrawMode.Simple ? local.size : new Vector3(this.size.x, this.size.y, 0.2f);
                return new Bounds(transform.TransformPoint(local.center), new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), size.z));
            }
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public enum GradientMode { Blend, Fixed }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public GradientMode mode;
    }

    /// <summary>Plays and stops; particles are not simulated.</summary>
    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
        }

        [Serializable]
        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem owner;
            public MinMaxGradient color
            {
                get => owner.lifetimeColor;
                set => owner.lifetimeColor = value;
            }
        }

        public MinMaxGradient lifetimeColor = new MinMaxGradient { color = Color.white, gradient = new Gradient() };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { owner = this };
        public void Play() { }
        public void Stop() { }
    }
}
