// Stand-in for the Unity engine (not Unity): components that only keep their state; nothing is
// drawn or heard. AudioSource.Play prints "sound NAME" on the standard output.
using System;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float level = 1;
        public float volume { get => level; set => level = Math.Clamp(value, 0, 1); }
        public float pitch = 1;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound " + clip?.name);
        }
    }

    public class TrailRenderer : Component
    {
        public bool emitting = true;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        /// <summary>Particles emitted so far.</summary>
        public int particleCount { get; private set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Emit(int count) => particleCount += count;
    }
}
