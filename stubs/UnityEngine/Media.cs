// Stand-in for the Unity engine: drawing, animation and sound keep their state only.
namespace UnityEngine
{
    /// <summary>Placeholder art: a blank sprite with a name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        /// <summary>The state last played.</summary>
        public string state;
        public void Play(string stateName) { state = stateName; }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying;
        public bool Play() { isPlaying = true; return true; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        /// <summary>Plays its clip from the start each time it is enabled, as in Unity.</summary>
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        bool paused;
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { isPlaying = paused = false; }
        public void Play() { isPlaying = true; paused = false; }
        public void Pause() { paused |= isPlaying; isPlaying = false; }
        public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
    }
}
