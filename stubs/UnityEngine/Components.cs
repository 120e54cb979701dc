// Stand-in for the engine's built-in components: camera, canvas, audio, animator and the render
// types. Nothing is drawn and nothing is heard; what the scripts read back is kept as plain data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal readonly RenderTexture source = new RenderTexture(0, 0, 0, RenderTextureFormat.Default);
        internal readonly RenderTexture destination = new RenderTexture(0, 0, 0, RenderTextureFormat.Default);
        public int cullingMask;
        public bool useOcclusionCulling;
        public RenderTexture targetTexture;

        /// <summary>
        /// The first active camera.
        /// </summary>
        public static Camera main
        {
            // Any enabled camera qualifies in this stub, unlike Unity, which also requires the
            // camera to carry the MainCamera tag.
            get { return (Camera)Engine.Find(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled); }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Returns the point unchanged in this stub, unlike Unity, which projects the screen
            // point through the camera into world space.
            return position;
        }

        public void CopyFrom(Camera other)
        {
            // Copies only these two settings in this stub; Unity's CopyFrom copies all of the
            // other camera's settings.
            cullingMask = other.cullingMask;
            useOcclusionCulling = other.useOcclusionCulling;
        }

        public void RenderWithShader(Shader shader, string replacementTag)
        {
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public string sortingLayerName = "Default";
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public void SetTexture(string name, Texture value)
        {
        }

        public void SetFloat(string name, float value)
        {
        }
    }

    public enum RenderTextureFormat
    {
        Default
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing in this stub, unlike Unity, which copies the source texture into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            // Gives -1 for every name in this stub; Unity gives -1 only for a layer name that is
            // not defined.
            return -1;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Behaviour
    {
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Tests the rect around the transform's position.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            // The cam argument is ignored and the rect is centred on the transform's position in
            // this stub, unlike Unity, which maps the rect's actual corners through the camera.
            Vector3 centre = rect.position;
            Rect r = rect.rect;
            return Math.Abs(screenPoint.x - centre.x) <= r.width / 2f && Math.Abs(screenPoint.y - centre.y) <= r.height / 2f;
        }
    }

    /// <summary>
    /// A silent clip: a name and a length.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>
    /// Plays nothing; it counts as playing until the clip's length of game time has passed.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        float end;

        public bool isPlaying
        {
            get { return Time.time < end; }
        }

        public void Play()
        {
            end = clip == null ? 0f : Time.time + clip.length;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            end = Math.Max(end, Time.time + oneShot.length);
        }

        public void Stop()
        {
            end = 0f;
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public class AnimationClip : Object
    {
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>
    /// A plain state model: the host gives the states (a length and the next state, and their
    /// behaviours) and the transitions (a parameter that, when set, enters a state). The first state
    /// given is entered when the animator first runs.
    /// </summary>
    public class Animator : Behaviour
    {
        class State
        {
            public string name;
            public float length;
            public string next;
            public StateMachineBehaviour[] behaviours;
        }

        class Transition
        {
            public string parameter;
            public string from;
            public string to;
        }

        readonly List<State> states = new List<State>();
        readonly List<Transition> transitions = new List<Transition>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        State current;
        float elapsed;
        bool entering;
        string queued;
        public float speed = 1f;

        public void AddState(string name, float length = 0f, string next = null, params StateMachineBehaviour[] behaviours)
        {
            states.Add(new State { name = name, length = length, next = next, behaviours = behaviours });
        }

        /// <summary>
        /// Setting the parameter enters the state; with from, only while in that state.
        /// </summary>
        public void AddTransition(string parameter, string to, string from = null)
        {
            transitions.Add(new Transition { parameter = parameter, from = from, to = to });
        }

        public void Play(string stateName)
        {
            if (entering)
            {
                queued = stateName;
                return;
            }
            entering = true;
            if (current != null)
            {
                Tell(current, "OnStateExit");
            }
            current = states.FirstOrDefault(s => s.name == stateName) ?? new State { name = stateName, behaviours = new StateMachineBehaviour[0] };
            elapsed = 0f;
            Tell(current, "OnStateEnter");
            entering = false;
            if (queued != null)
            {
                string next = queued;
                queued = null;
                Play(next);
            }
        }

        void Tell(State state, string message)
        {
            foreach (StateMachineBehaviour b in state.behaviours)
            {
                Engine.Send(b, message, this, new AnimatorStateInfo(), 0);
            }
        }

        void Set(string name, object value, bool enters)
        {
            parameters[name] = value;
            if (enters)
            {
                // The state changes at once, inside the setter, in this stub; Unity evaluates
                // transitions during the animator's next update.
                Transition t = transitions.FirstOrDefault(x => x.parameter == name && (x.from == null || x.from == current?.name));
                if (t != null)
                {
                    Play(t.to);
                }
            }
        }

        public void SetTrigger(string name) { Set(name, true, true); }
        public void SetBool(string name, bool value) { Set(name, value, value); }
        public void SetInteger(string name, int value) { Set(name, value, false); }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out object value) && value is bool b && b;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = current?.name ?? "" } } };
        }

        internal void Tick(float delta)
        {
            if (current == null)
            {
                if (states.Count > 0)
                {
                    Play(states[0].name);
                }
                return;
            }
            elapsed += delta * speed;
            if (current.next != null && speed > 0f && elapsed >= current.length)
            {
                Play(current.next);
            }
        }
    }
}
