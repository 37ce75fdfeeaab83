// Stand-in for the Unity engine, not Unity itself: animator parameters, camera, audio, sprites, UI,
// navigation and event system, holding values only; there is no renderer, sound or navigation mesh.
using System.Linq;
using System.Collections.Generic;

namespace UnityEngine
{
    // Parameters only; the host plays the clips and sets the curves.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object value) ? (float)value : 0;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && (bool)value;
        public override string ToString() => string.Join(", ", parameters.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value));
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        // There is no screen: the ray leaves the camera along its forward.
        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.forward);
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
    }

    public class Sprite : Object { }

    public class RectTransform : Transform { }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value, maxValue;
    }

    public class Image : Behaviour
    {
        public Color color;
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour { }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current;
        // Set by the host while the pointer is over a UI element.
        public bool pointerOverGameObject;

        void Awake() => current = this;
        public bool IsPointerOverGameObject() => pointerOverGameObject;
    }
}

namespace UnityEngine.SceneManagement
{
    // Named by a using directive only.
    public static class SceneManager { }
}
