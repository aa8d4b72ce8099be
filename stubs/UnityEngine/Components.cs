// A plain stand-in of the Unity engine, not the engine: values, sound, animation, sprites and text,
// with only the members that the game's scripts, LeanTween and the host call.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x , float y , float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1 , 1 , 1);

        public static Vector3 operator +(Vector3 a , Vector3 b) => new Vector3(a.x + b.x , a.y + b.y , a.z + b.z);

        public static Vector3 operator -(Vector3 a , Vector3 b) => new Vector3(a.x - b.x , a.y - b.y , a.z - b.z);

        public static Vector3 operator *(Vector3 a , float d) => new Vector3(a.x * d , a.y * d , a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r , float g , float b , float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    // A named placeholder: no sound is made here.
    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    // Makes no sound; it keeps which clip plays, or from when it will, and the one-shots played.
    public class AudioSource : Behaviour
    {
        float level = 1;

        public AudioClip clip;

        public float playsFrom = float.NaN;

        public int oneShots;

        public float volume
        {
            get => level;
            set => level = Math.Clamp(value , 0 , 1);
        }

        public bool isPlaying => Time.time >= playsFrom;

        public void Play() => PlayDelayed(0);

        // A later call replaces the play that is scheduled.
        public void PlayDelayed(float delay) => playsFrom = Time.time + delay;

        public void PlayOneShot(AudioClip clip) => oneShots++;
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1 , 1 , 1 , 1);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
