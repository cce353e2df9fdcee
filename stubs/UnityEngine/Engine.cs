// Stand-in for the Unity engine's services: Time, Input, Debug, Cursor, Application, scenes,
// 2D physics bodies and colliders, Animator, audio (standing in for the sound device), Sprite and
// CanvasGroup. Host.cs drives them each frame.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
        /// <summary>0 stops scaled time, FixedUpdate and WaitForSeconds.</summary>
        public static float timeScale = 1f;
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public static class Input
    {
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>True in the one frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        /// <summary>Ends the host's run.</summary>
        public static void Quit() => Host.quit = true;
    }

    public class AsyncOperation
    {
        internal int buildIndex;
        /// <summary>Rises to 0.9 once loaded; the scene activates only once this is true.</summary>
        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public class Rigidbody2D : Component
    {
        /// <summary>Moves the object each fixed step; there is no gravity or friction.</summary>
        public Vector2 linearVelocity;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    /// <summary>Sends OnTriggerEnter2D and OnTriggerExit2D to both objects when two live colliders,
    /// one of them a trigger, start or stop overlapping.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, float> lengths = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>For the host: the state that Play named last.</summary>
        public string currentState { get; private set; }

        /// <summary>For the host, in place of the animator controller's clips.</summary>
        public void SetStateLength(string stateName, float length) => lengths[stateName] = length;

        public void Play(string stateName) => currentState = stateName;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            lengths.TryGetValue(currentState ?? "", out float length);
            return new AnimatorStateInfo { length = length };
        }
    }

    public class AudioClip : Object
    {
        int samples, frequency;

        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    /// <summary>Plays its clip in unscaled time at its pitch, stopping at the clip's end unless
    /// loop; nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool loop;
        public float spatialBlend;
        public float time;
        public AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            if (clip != null && time >= clip.length)
                time = 0;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        void Update()
        {
            if (!isPlaying)
                return;
            time += Time.unscaledDeltaTime * pitch;
            if (time >= clip.length)
            {
                if (loop)
                    time %= clip.length;
                else
                    Stop();
            }
        }
    }

    /// <summary>A blank placeholder for the game's art.</summary>
    public class Sprite : Object
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Host.pendingScene = sceneBuildIndex;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) =>
            Host.pendingOperation = new AsyncOperation { buildIndex = sceneBuildIndex };
    }
}
