// Stand-in for the Unity engine (UnityEngine): rendering types hold their values and nothing is
// drawn. Material and Sprite can be made with `new` here, for the scenes' blank placeholders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.TryGetValue(name, out int v) ? v : 0;
        public void SetTrigger(string name) => triggers.Add(name);
        /// <summary>
        /// GetBool here tells whether SetTrigger was ever called with the name, and that is never
        /// cleared; Unity's GetBool reads bool parameters, and a trigger resets once used.
        /// </summary>
        public bool GetBool(string name) => triggers.Contains(name);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}
