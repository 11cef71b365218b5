// Stand-in for the rest of the Unity engine that the scripts call: renderers and materials, camera,
// animator, audio, assets, Screen, Application, Time, Debug and PlayerPrefs. Not Unity: written from
// how the game calls them. What draws or plays keeps its state (or prints) and draws nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { Android, IPhonePlayer }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        public Color GetColor(string property) => _colors.TryGetValue(property, out var c) ? c : default;
        public void SetColor(string property, Color color) => _colors[property] = color;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetColor(string property, Color color) => colors[property] = color;
        public void SetFloat(string property, float value) => floats[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : default;
    }

    public class Renderer : Component
    {
        private MaterialPropertyBlock _block = new MaterialPropertyBlock();
        public Material material = new Material();

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.colors = new Dictionary<string, Color>(_block.colors);
            dest.floats = new Dictionary<string, float>(_block.floats);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = new MaterialPropertyBlock();
            properties.colors.ToList().ForEach(p => _block.colors[p.Key] = p.Value);
            properties.floats.ToList().ForEach(p => _block.floats[p.Key] = p.Value);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>Plain perspective projection: pixels from the bottom left, z the depth.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var f = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(Screen.width / 2f + p.x / p.z * f, Screen.height / 2f + p.y / p.z * f, p.z);
        }
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string trigger) => Debug.Log($"animator {name}: {trigger}");
        /// <summary>
        /// Does nothing here, while Unity rebinds the animated properties and resets the animator.
        /// </summary>
        public void Rebind() { }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            if (AudioListener.volume > 0) Debug.Log($"sound: {(clip == null ? "none" : clip.name)}");
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable fields in this stub, while Unity's Screen.width and height are read-only and
        /// come from the device.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 160;
    }

    public static class Application
    {
        /// <summary>
        /// Always Android here; Unity reports the platform the game runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string identifier = "com.example.towerball";
        public static int targetFrameRate;
        public static void OpenURL(string url) => Debug.Log($"open url: {url}");
    }

    public static class Time
    {
        public static float time => Engine.inFixedStep ? Engine.fixedTime : Engine.time;
        public static float deltaTime => Engine.inFixedStep ? fixedDeltaTime : Engine.FrameTime;
        /// <summary>
        /// Fixed at 0.02 here, Unity's default, but Unity lets scripts set it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogError(object message) => Log("error: " + message);
        public static void LogException(Exception e) => Log("exception: " + e);
    }

    /// <summary>Kept in a file, written on Save and when the application quits.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private static string _path;

        /// <summary>The host sets the file; what it holds is read at once.</summary>
        public static string path
        {
            get => _path;
            set
            {
                _path = value;
                _ints.Clear();
                if (value == null || !File.Exists(value)) return;
                foreach (var line in File.ReadAllLines(value).Select(l => l.Split('=')))
                {
                    _ints[line[0]] = int.Parse(line[1], CultureInfo.InvariantCulture);
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => _ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => _ints[key] = value;

        public static void Save()
        {
            if (_path != null) File.WriteAllLines(_path, _ints.Select(p => $"{p.Key}={p.Value}"));
        }
    }
}
