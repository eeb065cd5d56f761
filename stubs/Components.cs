// Stand-in for the Unity engine: the components, sound, UI and saved settings that the scripts use.
// Nothing is drawn or heard: what would sound is printed, one line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public float mass = 1;
        public float drag;

        // Force acts over one frame step, Impulse at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Engine.FrameTime);
    }

    // A box, its size and offset times the object's scale, its bounds following the rotation.
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
                return null;
            }
        }

        internal (Vector2 min, Vector2 max) Box()
        {
            var scale = transform.lossyScale;
            var rotation = transform.rotation;
            var center = (Vector2)(transform.position + rotation * new Vector3(offset.x * scale.x, offset.y * scale.y, 0));
            float angle = rotation.zAngle * MathF.PI / 180, cos = MathF.Abs(MathF.Cos(angle)), sin = MathF.Abs(MathF.Sin(angle));
            float hx = MathF.Abs(size.x * scale.x) / 2, hy = MathF.Abs(size.y * scale.y) / 2;
            var extent = new Vector2(cos * hx + sin * hy, sin * hx + cos * hy);
            return (center - extent, center + extent);
        }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
        public Collision2D(GameObject other) { gameObject = other; }
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
    }

    // Keeps what the scripts set, so it can be read.
    public class Animator : Component
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string state;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? (float)v : 0f;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void Play(string stateName) => state = stateName;
    }

    public class ParticleSystem : Component
    {
        float rate, lifetime = 5;
        public EmissionModule emission => new EmissionModule { system = this };
        public MainModule main => new MainModule { system = this };

        public void Play() => Console.WriteLine($"particles: {name} plays");

        // The modules write through to their system.
        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value.constant; }
        }

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxCurve startLifetime { get => system.lifetime; set => system.lifetime = value.constant; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool mute;
        public float volume = 1;

        public void Play() => Say("plays " + clip?.name, volume);
        public void Stop() => Console.WriteLine($"sound: {name} stops");
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Say("plays once " + clip?.name, volume * volumeScale);

        void Say(string what, float level) =>
            Console.WriteLine(FormattableString.Invariant($"sound: {name} {what} (volume {level:0.##}{(mute ? ", muted" : "")})"));
    }

    // Kept in a file, so what one run saves the next reads: PLAYERPREFS_FILE names it.
    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";

        static Dictionary<string, float> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture))
            : new Dictionary<string, float>();

        public static bool HasKey(string key) => Read().ContainsKey(key);
        public static float GetFloat(string key, float defaultValue = 0f) => Read().TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetFloat(string key, float value)
        {
            var all = Read();
            all[key] = value;
            File.WriteAllLines(path, all.Select(p => p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value)
        {
            Console.WriteLine(FormattableString.Invariant($"mixer: {name} = {value:0.00} dB"));
            // This always returns true and only prints, unlike Unity, where SetFloat returns false
            // when the mixer has no exposed parameter of that name.
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        /// <summary>
        /// Setting value here calls nothing, unlike Unity, where setting a Slider's value runs its
        /// On Value Changed listeners; Scenes.Slide sends the wired method itself.
        /// </summary>
        public float value = 1;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}
