// Stand-in for the Unity engine: renderers, texts, animation, sound, camera and raycasts.
// Nothing is drawn or heard; each keeps the values the scripts set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = new Vector2(1, 1);

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material() };

        public Material material
        {
            // Unity gives each renderer its own copy of a shared material on the first read of
            // material. This getter returns the stored Material itself, so a change through it
            // reaches every holder of that object.
            get { return materials[0]; }
            set { materials[0] = value; }
        }

        internal override Component Copy()
        {
            Renderer copy = (Renderer)base.Copy();
            copy.materials = System.Array.ConvertAll(materials, m => new Material(m));
            return copy;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref _positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        internal override Component Copy()
        {
            LineRenderer copy = (LineRenderer)base.Copy();
            copy._positions = (Vector3[])_positions.Clone();
            return copy;
        }
    }

    public class Mesh : Object
    {
        public Vector2[] uv = new Vector2[4];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh = new Mesh();
        Mesh _ownMesh;

        /// <summary>
        /// This filter's own copy of the shared mesh, made on first use, as Unity does.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (_ownMesh != sharedMesh)
                {
                    _ownMesh = sharedMesh = new Mesh { uv = (Vector2[])sharedMesh.uv.Clone() };
                }
                return sharedMesh;
            }
            set { _ownMesh = sharedMesh = value; }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    /// <summary>
    /// No particles are drawn; Emit does nothing.
    /// </summary>
    public class ParticleSystem : Component
    {
        public void Emit(int count)
        {
        }
    }

    public class LensFlare : Behaviour
    {
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class AnimationState
    {
        public int layer;
        public float speed = 1;
    }

    /// <summary>
    /// Records the clip last played; no clip moves anything.
    /// </summary>
    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public string lastPlayed { get; private set; }
        public bool isPlaying { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                if (!_states.ContainsKey(name))
                {
                    _states[name] = new AnimationState();
                }
                return _states[name];
            }
        }

        public bool Play()
        {
            return Play("default");
        }

        /// <summary>
        /// Unity returns false when no clip of that name exists. Here any name counts as played,
        /// and isPlaying stays true until Stop.
        /// </summary>
        public bool Play(string name)
        {
            lastPlayed = name;
            isPlaying = true;
            return true;
        }

        public void CrossFade(string name)
        {
            Play(name);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        internal override Component Copy()
        {
            Animation copy = (Animation)base.Copy();
            copy._states = new Dictionary<string, AnimationState>();
            foreach (KeyValuePair<string, AnimationState> state in _states)
            {
                copy._states[state.Key] = new AnimationState { layer = state.Value.layer, speed = state.Value.speed };
            }
            return copy;
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        float _volume = 1;
        public AudioClip clip;
        public float pitch = 1;
        public bool loop;

        public bool isPlaying { get; private set; }

        public float volume
        {
            get { return _volume; }
            set { _volume = System.Math.Clamp(value, 0f, 1f); }
        }

        /// <summary>
        /// isPlaying stays true until Stop, whatever the clip's length or loop setting; in Unity it
        /// turns false when a non-looping clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The active object tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                GameObject camera = Player.Objects.Find(o => o.tag == "MainCamera" && o.activeInHierarchy);
                return camera == null ? null : camera.GetComponent<Camera>();
            }
        }

        /// <summary>
        /// A screen point is a world x, y; the ray starts at the camera's z and runs along +z.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1));
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public static class Physics
    {
        /// <summary>
        /// Hits the nearest (smallest z, not behind the ray) enabled BoxCollider of an active
        /// object whose box, size times localScale across its world position, holds the ray's x, y.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            foreach (GameObject candidate in Player.Objects)
            {
                BoxCollider box = candidate.GetComponent<BoxCollider>();
                Vector3 at = candidate.transform.position;
                Vector3 scale = candidate.transform.localScale;
                // Unlike Unity, this ignores the ray's direction and each collider's depth and
                // rotation, and the hit point takes the collider centre's z rather than its
                // surface.
                if (box == null || !box.enabled || !candidate.activeInHierarchy || at.z < ray.origin.z
                    || System.Math.Abs(ray.origin.x - at.x) > box.size.x * scale.x / 2
                    || System.Math.Abs(ray.origin.y - at.y) > box.size.y * scale.y / 2
                    || (hitInfo.collider != null && hitInfo.point.z <= at.z))
                {
                    continue;
                }
                hitInfo.collider = box;
                hitInfo.point = new Vector3(ray.origin.x, ray.origin.y, at.z);
            }
            return hitInfo.collider != null;
        }
    }
}
