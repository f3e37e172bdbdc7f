// Stand-in for Unity's engine: the assets (Sprite, Texture, Material, AudioClip, blank placeholders), AudioSource and Camera.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        Sprite() { }

        // a blank sprite: the texture's area given by rect (the pivot does not matter where nothing is drawn)
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    public sealed class Material : Object
    {
        public Vector2 mainTextureOffset { get; set; }
        internal Material(string name) => m_Name = name;
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { m_Name = name, length = (float)lengthSamples / frequency };
    }

    // there is no sound device: playing keeps the settings and makes no sound
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] float m_SpatialBlend;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public float volume { get => m_Volume; set => m_Volume = value; }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = value; }
        public void Play() { }
    }

    public sealed class Camera : Behaviour
    {
        // the first camera in the scene
        public static Camera main => Object.FindObjectOfType<Camera>();
    }
}
