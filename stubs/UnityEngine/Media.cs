// Part of the Unity engine stand-in: Animator, audio and video; they record what is asked of them (no sound, no picture).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public readonly List<string> calls = new List<string>();
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        public string currentState { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { currentState = stateName; calls.Add("Play " + stateName); }
        public void SetBool(string name, bool value) { m_params[name] = value; calls.Add("SetBool " + name + "=" + value); }
        public bool GetBool(string name) => m_params.TryGetValue(name, out object v) && (bool)v;
        public void SetInteger(string name, int value) { m_params[name] = value; calls.Add("SetInteger " + name + "=" + value); }
        public void SetFloat(string name, float value) { m_params[name] = value; calls.Add("SetFloat " + name + "=" + value); }
        public float GetFloat(string name) => m_params.TryGetValue(name, out object v) ? (float)v : 0f;
        public void SetTrigger(string name) { m_params[name] = true; calls.Add("SetTrigger " + name); }
        public void ResetTrigger(string name) { m_params.Remove(name); calls.Add("ResetTrigger " + name); }
        public void Rebind() { m_params.Clear(); currentState = null; calls.Add("Rebind"); }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public readonly List<string> calls = new List<string>();
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; calls.Add("Play"); }
        public void Stop() { isPlaying = false; calls.Add("Stop"); }
        public void Pause() { isPlaying = false; calls.Add("Pause"); }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { calls.Add("PlayOneShot " + (c != null ? c.name : "null")); }
    }
}

namespace UnityEngine.Video
{
    // A clip has no picture here: a blank one lasts a few seconds.
    public class VideoClip : Object
    {
        public double length = 5;
    }

    // "Plays" its clip in game time: after clip.length seconds loopPointReached fires (and it stops unless looping).
    // Without a clip nothing plays, as in Unity.
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public event EventHandler started;

        public VideoClip clip;
        public Camera targetCamera;
        public bool isLooping;
        public bool playOnAwake = true;
        public double time;
        public bool isPlaying { get; private set; }
        public readonly List<string> calls = new List<string>();
        readonly Dictionary<ushort, AudioSource> m_audio = new Dictionary<ushort, AudioSource>();
        readonly Dictionary<ushort, float> m_volume = new Dictionary<ushort, float>();

        public void Play()
        {
            calls.Add("Play");
            if (clip == null || isPlaying) return;
            isPlaying = true;
            if (started != null) started(this);
        }
        public void Pause() { calls.Add("Pause"); isPlaying = false; }
        public void Stop() { calls.Add("Stop"); isPlaying = false; time = 0; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) => m_audio[trackIndex] = source;
        public void SetDirectAudioVolume(ushort trackIndex, float volume) => m_volume[trackIndex] = volume;

        void Update()
        {
            if (!isPlaying || clip == null) return;
            time += Time.deltaTime;
            if (time < clip.length) return;
            time = isLooping ? time - clip.length : 0;
            if (!isLooping) isPlaying = false;
            if (loopPointReached != null) loopPointReached(this);
        }
    }
}
