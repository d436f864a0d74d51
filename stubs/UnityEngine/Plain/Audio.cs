// Stands in for Unity's audio (AudioSource, AudioClip, AudioListener, and UnityEngine.Audio's AudioMixer and AudioMixerGroup): sources and mixers hold values, nothing is heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public float length { get { return (float)samples / frequency; } }

        /// <summary>
        /// Channels and stream are ignored, while a Unity clip keeps its channel count.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>
        /// Nothing here plays the source when it wakes, while Unity starts a source that has this
        /// set and a clip when the source awakes.
        /// </summary>
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        // The delay asked by the last PlayDelayed, and the clip of the last PlayOneShot.
        public float playDelay { get; private set; }
        public AudioClip lastOneShot { get; private set; }

        public void Play() { isPlaying = true; isPaused = false; playDelay = 0f; }
        public void PlayDelayed(float delay) { Play(); playDelay = delay; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { lastOneShot = clip; }
        public void Stop() { isPlaying = false; isPaused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void UnPause() { if (isPaused) { isPlaying = true; isPaused = false; } }
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        /// <summary>
        /// Any name is stored and true is returned, while Unity returns false for a name the mixer
        /// does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        // Every parameter asked for is taken as exposed, at 0 until set.
        public bool GetFloat(string name, out float value)
        {
            parameters.TryGetValue(name, out value);
            return true;
        }

        // The group of that name, made on first demand.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            AudioMixerGroup group = groups.Find(g => g.name == subPath);
            if (group == null)
            {
                group = new AudioMixerGroup { name = subPath, audioMixer = this };
                groups.Add(group);
            }
            return new[] { group };
        }
    }
}
