// Stand-in for the Unity engine: textures, sprites, materials, renderers, cameras, 2D colliders, audio,
// animator and asset bundles. There is no screen: these hold their state and do the simple math.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        internal Texture2D() : this(8, 8) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        // No GPU memory stands behind the stand-in's render texture, so there is nothing to free.
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
    }

    public class Material : Object
    {
        public int renderQueue = 2000;
        public Texture mainTexture;
        public Color color = Color.white;
        internal Material() { }
        public Material(Material source) { name = source.name; renderQueue = source.renderQueue; mainTexture = source.mainTexture; color = source.color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material sharedMaterial;
        bool instanced;
        // Like Unity, the first read of material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (!instanced) { sharedMaterial = sharedMaterial is not null ? new Material(sharedMaterial) : new Material(); instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    // Every camera projects orthographically onto the 1280x720 screen.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f, depth, nearClipPlane = 0.3f, farClipPlane = 1000f, fieldOfView = 60f;
        public bool orthographic = true;
        public Rect rect = new Rect(0, 0, 1, 1);
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;
        float? aspectSet;
        public float aspect { get => aspectSet ?? pixelWidth / (float)pixelHeight; set => aspectSet = value; }
        /// <summary>
        /// The pixel size always comes from Screen and rect, even when targetTexture is set; Unity
        /// sizes a camera that renders into a texture by that texture.
        /// </summary>
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);

        public Vector3 ScreenToViewportPoint(Vector3 p) =>
            new Vector3((p.x - rect.x * Screen.width) / pixelWidth, (p.y - rect.y * Screen.height) / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) =>
            new Vector3(v.x * pixelWidth + rect.x * Screen.width, v.y * pixelHeight + rect.y * Screen.height, v.z);
        public Vector3 ViewportToWorldPoint(Vector3 v) =>
            transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Ray ScreenPointToRay(Vector3 p) =>
            new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * Vector3.forward);
    }

    public class Collider2D : Behaviour { public bool isTrigger; }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 center;
        public Vector2 size = Vector2.one;
    }

    // No 2D physics world here: nothing is hit.
    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -5) => null;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always 0 in this stub, whereas Unity gives the clip's length in seconds.
        /// </summary>
        public float length => 0f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }
        public void Play() => isPlaying = clip is not null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
        public void PlayOneShot(AudioClip clip, float volumeScale) => lastOneShot = clip;
    }

    public class AudioListener : Behaviour { }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float length => 1f;
        public bool IsName(string name) => state == name;
    }

    // No animation clips here: every state lasts one second.
    public class Animator : Behaviour
    {
        public float speed = 1f;
        string state = "";
        public void Play(string stateName) => state = stateName;
        public void Play(string stateName, int layer) => state = stateName;
        public void CrossFade(string stateName, float transitionDuration) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
    }

    public class AssetBundle : Object
    {
        public Object mainAsset { get; internal set; }
        public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects && mainAsset is not null) Destroy(mainAsset); destroyed = true; }
    }

    public class GUITexture : Behaviour { }
    public class GUIText : Behaviour { }
}
