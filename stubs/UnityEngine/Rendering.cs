// Stand-in for the engine's rendering and physics API (Camera, renderers, Mesh, Material, Shader,
// TextAsset, Font, ParticleSystem, colliders, Physics), written from the game's
// callers for a headless .NET build: nothing is drawn, a ray hits nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 1f;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (c.enabled && c.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        float PixelsPerUnit => Screen.height * rect.height / (2f * (orthographicSize != 0f ? orthographicSize : 1f));
        Vector2 PixelCenter => new Vector2(Screen.width * (rect.x + rect.width * 0.5f), Screen.height * (rect.y + rect.height * 0.5f));

        // An orthographic projection along the camera's view; z is the distance in front of it.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            // Every camera projects orthographically in this stub, whereas Unity uses the field of
            // view for a perspective camera.
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 c = PixelCenter;
            return new Vector3(c.x + v.x * PixelsPerUnit, c.y + v.y * PixelsPerUnit, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector2 c = PixelCenter;
            var v = new Vector3((s.x - c.x) / PixelsPerUnit, (s.y - c.y) / PixelsPerUnit, s.z);
            return transform.position + transform.rotation * v;
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z));
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0f)), transform.rotation * Vector3.forward);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// Nothing is cast in this stub: it always reports no hit and an empty hit record, whereas
        /// Unity tests the ray against the scene's colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
    }

    public class Collider : Component { public bool enabled = true; }
    public class Collider2D : Behaviour { }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, whereas Unity returns null for a shader name it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public int renderQueue = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; mainTexture = source.mainTexture; renderQueue = source.renderQueue; name = source.name;
            _colors = new Dictionary<string, Color>(source._colors); _floats = new Dictionary<string, float>(source._floats);
        }
        public Color GetColor(string n) => _colors.TryGetValue(n, out var c) ? c : Color.white;
        public void SetColor(string n, Color c) => _colors[n] = c;
        public float GetFloat(string n) => _floats.TryGetValue(n, out var f) ? f : 0f;
        public void SetFloat(string n, float f) => _floats[n] = f;
    }

    public class Mesh : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool castShadows, receiveShadows;
        [SerializeField] Material[] _materials = new Material[0];
        public Material[] materials { get => _materials; set => _materials = value ?? new Material[0]; }
        public Material material
        {
            // This returns the stored entry itself, whereas Unity's material getter hands back a
            // copy made for this renderer.
            get => _materials.Length > 0 ? _materials[0] : null;
            set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public Mesh sharedMesh;
        public bool updateWhenOffscreen;
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
        public float startRotation;
        bool _playing, _paused;
        public bool isPlaying => _playing && !_paused;
        public bool isPaused => _paused;
        public void Play() { _playing = true; _paused = false; }
        public void Play(bool withChildren) { Play(); }
        public void Pause() { if (_playing) _paused = true; }
        public void Pause(bool withChildren) { Pause(); }
        public void Stop() { _playing = false; _paused = false; }
        public void Stop(bool withChildren) { Stop(); }
        /// <summary>
        /// Clear does nothing in this stub; in Unity it removes the particles already emitted.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
    }

    public class Font : Object { }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text ?? "")) { }
        public TextAsset(byte[] bytes) { _bytes = bytes ?? new byte[0]; }
        public byte[] bytes => _bytes;
        public string text => System.Text.Encoding.UTF8.GetString(_bytes);
    }
}
