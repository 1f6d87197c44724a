// Stand-in for the Unity engine's animation, navigation, rendering, camera and audio components
// (UnityEngine.dll). Nothing is animated, baked, drawn or played: the Animator runs only its state
// machine on bool parameters, the agent heads straight for its destination, visibility is a field
// that the host sets, and a one-shot sound is an object left at its point.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorTransition
    {
        public string From;
        public string To;
        public string Parameter;
        public bool Value;
    }

    // One layer of states, from DefaultState, moved on by bool parameters.
    public class RuntimeAnimatorController : Object
    {
        public string Layer = "Base Layer";
        public string DefaultState;
        public List<AnimatorTransition> Transitions = new List<AnimatorTransition>();

        public void AddTransition(string from, string to, string parameter, bool value)
        {
            Transitions.Add(new AnimatorTransition { From = from, To = to, Parameter = parameter, Value = value });
        }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash;
    }

    public enum HumanBodyBones
    {
        Hips = 0
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        private Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private string _state;

        public static int StringToHash(string name)
        {
            return name.GetHashCode();
        }

        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { _parameters[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }

        private T Get<T>(string name)
        {
            object value;
            return _parameters.TryGetValue(name, out value) ? (T)value : default(T);
        }

        private string State
        {
            get { return _state ?? runtimeAnimatorController.DefaultState; }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.nameHash = StringToHash(runtimeAnimatorController.Layer + "." + State);
            return info;
        }

        // Takes the first transition out of the current state whose parameter holds its value.
        internal void Step()
        {
            if (runtimeAnimatorController == null)
            {
                return;
            }
            foreach (AnimatorTransition transition in runtimeAnimatorController.Transitions)
            {
                if (transition.From == State && GetBool(transition.Parameter) == transition.Value)
                {
                    _state = transition.To;
                    return;
                }
            }
        }

        // The model's part named after the bone, active or not.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            return FindPart(transform, humanBoneId.ToString());
        }

        private static Transform FindPart(Transform part, string partName)
        {
            foreach (Transform child in part._children)
            {
                Transform found = child.name == partName ? child : FindPart(child, partName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        public Vector3 desiredVelocity
        {
            get { return (destination - transform.position).normalized * speed; }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool isVisible = true;
        private Material _material;

        // Each renderer gets a material of its own on first use, as in the engine.
        public Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = new Material();
                }
                return _material;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000f;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            GameObject oneShot = new GameObject("One shot audio");
            oneShot.transform.position = position;
            AudioSource source = oneShot.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
        }
    }
}
