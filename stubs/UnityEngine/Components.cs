// Stand-in for the Unity engine (UnityEngine): camera, renderers and audio. Placeholders only: they
// keep the values they are given and draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>Orthographic mapping: the screen centre is the camera's position.</summary>
        float PixelsPerUnit => Screen.height / (2 * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 p)
            => transform.position + new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit, (p.y - Screen.height / 2f) / PixelsPerUnit, p.z - transform.position.z);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return new Vector3(d.x * PixelsPerUnit + Screen.width / 2f, d.y * PixelsPerUnit + Screen.height / 2f, d.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public Vector2 size = Vector2.one;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = clip != null;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
    }

    /// <summary>Draws nothing; a played system counts as playing for its duration (scaled time).</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        bool playing;
        float startTime;
        public bool isPlaying => playing && Time.time - startTime < duration;
        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() => playing = false;
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
    }

    /// <summary>
    /// Plays no clips. It keeps its parameters, and instead of an animator controller it takes
    /// "parameter>Layer.State" transitions: setting that trigger, or that bool to true, enters the
    /// state, and as there is no clip the state ends at once (on the next frame, unless speed is 0)
    /// and the animator goes back to its default state.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        public string defaultState = "BaseLayer.Idle";
        public string[] transitions = new string[0];
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        int currentState;
        int enteredFrame;

        /// <summary>FNV-1a, the same in every run.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        int Current => currentState != 0 ? currentState : StringToHash(defaultState);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { fullPathHash = Current };

        void Enter(int parameter)
        {
            foreach (string t in transitions)
            {
                string[] parts = t.Split('>');
                if (parts.Length == 2 && StringToHash(parts[0].Trim()) == parameter)
                {
                    currentState = StringToHash(parts[1].Trim());
                    enteredFrame = Time.frameCount;
                }
            }
        }

        public void Play(string stateName) { currentState = StringToHash(stateName); enteredFrame = Time.frameCount; }

        void Update()
        {
            if (currentState != 0 && speed > 0 && Time.frameCount > enteredFrame) currentState = 0;
        }

        public void SetTrigger(int id) => Enter(id);
        public void SetTrigger(string name) => Enter(StringToHash(name));
        public void SetBool(int id, bool value)
        {
            bool was = GetBool(id);
            bools[id] = value;
            if (value && !was) Enter(id);
        }
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
        public void SetFloat(int id, float value) => floats[id] = value;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0;
    }

    public class LineRenderer : Renderer
    {
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;
        Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= positions.Length) Array.Resize(ref positions, index + 1);
            positions[index] = position;
        }
        public Vector3 GetPosition(int index) => positions[index];
    }
}
