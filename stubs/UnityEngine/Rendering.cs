// Stand-in for UnityEngine's rendering, sound and particle types (Unity engine): Renderer, Material, Texture, Sprite,
// AudioSource, AudioClip, AudioListener and ParticleSystem only store their values; nothing is drawn or played.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class SkinnedMeshRenderer : Renderer { }

    public sealed class Material : Object { public Texture mainTexture { get; set; } }
    public class Texture : Object { }
    public sealed class Sprite : Object { }
    public sealed class AudioClip : Object { public float length { get; set; } = 1f; }
    public sealed class AudioListener : Behaviour { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1f;
        public float duration { get; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Clear() { }
    }
}
