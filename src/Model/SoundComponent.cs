/*
 * Built once as a model scene component. The constructor creates the Sound GameObject and one
 * shared source for one-shot effects, and sets itself as Instance, so any later construction
 * replaces that Instance. PlayMusic loads a clip, finds or adds the source kept for that path, and
 * restarts it looping. A positive delay first waits on the scene's TimerComponent. A clip that
 * fails to load is logged and skipped. The mute flags block effects when they are played, and are
 * copied onto the music sources both when a flag is set and when a track starts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Music and sound effects on AudioSources of one GameObject "Sound"; clips come from
    /// Resources by path. Each music path gets its own looping source.
    /// </summary>
    public class SoundComponent
    {
        public static SoundComponent Instance { get; private set; }

        private readonly GameObject root;
        private readonly AudioSource effects;
        private readonly Dictionary<string, AudioSource> music = new Dictionary<string, AudioSource>();
        /// <summary>
        /// Stored so that music sources created later start with the current mute state.
        /// </summary>
        private bool musicMute;
        private bool soundMute;

        public SoundComponent()
        {
            Instance = this;
            root = new GameObject("Sound");
            effects = root.AddComponent<AudioSource>();
        }

        /// <summary>
        /// Muting keeps the music playing silently, so unmuting brings it back.
        /// </summary>
        public bool MusicMute
        {
            get { return musicMute; }
            set
            {
                musicMute = value;
                foreach (AudioSource source in music.Values)
                {
                    source.mute = value;
                }
            }
        }

        public bool SoundMute
        {
            get { return soundMute; }
            set
            {
                soundMute = value;
                effects.mute = value;
            }
        }

        public void PlayClip(string path, float volume)
        {
            // Muted effects are skipped entirely rather than played silently, unlike music.
            if (soundMute)
            {
                return;
            }
            AudioClip clip = Load(path);
            if (clip != null)
            {
                effects.PlayOneShot(clip, volume);
            }
        }

        public void PlayMusic(string path)
        {
            PlayMusic(path, 0, 1f);
        }

        /// <summary>
        /// Plays the music, looping, at the given volume, after delay seconds.
        /// </summary>
        public void PlayMusic(string path, float delay, float volume)
        {
            if (delay > 0)
            {
                PlayMusicLater(path, delay, volume);
                return;
            }
            AudioClip clip = Load(path);
            if (clip == null)
            {
                return;
            }
            // Sources are reused per path. Replaying a path restarts its source, while different
            // paths play at the same time on separate sources.
            if (!music.TryGetValue(path, out AudioSource source))
            {
                source = root.AddComponent<AudioSource>();
                music.Add(path, source);
            }
            source.clip = clip;
            source.loop = true;
            source.volume = volume;
            source.mute = musicMute;
            source.Play();
        }

        private async ETVoid PlayMusicLater(string path, float delay, float volume)
        {
            // Seconds become milliseconds, so a delay of 1.5 gives 1500. This needs TimerComponent
            // on the scene, which Init adds before this component.
            await Game.Scene.GetComponent<TimerComponent>().WaitAsync((long)(delay * 1000));
            // The delay passed here is 0, so this call plays at once instead of waiting again.
            PlayMusic(path, 0, volume);
        }

        public void Stop(string path)
        {
            // Stopping keeps the source and its clip in the dictionary for reuse. A path that is
            // not there does nothing.
            if (music.TryGetValue(path, out AudioSource source))
            {
                source.Stop();
            }
        }

        private static AudioClip Load(string path)
        {
            AudioClip clip = Resources.Load<AudioClip>(path);
            if (clip == null)
            {
                Log.Warning($"no audio clip {path}");
            }
            return clip;
        }
    }
}
