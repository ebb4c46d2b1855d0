// Stand-in for the Spine runtime (Spine, Spine.Unity): an animation state whose non-looping
// animations last a fixed second of frame-step time and then report Complete.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    /// <summary>
    /// Every animation lasts this one second here, whatever its name, while in Spine an animation's
    /// length comes from its own data.
    /// </summary>
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class TrackEntry
    {
        internal const float Duration = 1f;

        internal string animationName;
        internal bool loop;
        internal float time;

        public event TrackEntryDelegate Complete;

        internal void RaiseComplete()
        {
            TrackEntryDelegate handler = Complete;
            if (handler != null)
            {
                handler(this);
            }
        }
    }

    public class AnimationState
    {
        private static readonly List<AnimationState> playing = new List<AnimationState>();
        private static bool hooked;

        // The skeleton component that owns this state; it advances only while that object is active.
        internal readonly Component owner;
        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        internal AnimationState(Component owner)
        {
            this.owner = owner;
        }

        // Replaces what plays on the track; the replaced entry never completes.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry { animationName = animationName, loop = loop };
            tracks[trackIndex] = entry;
            if (!hooked)
            {
                hooked = true;
                Engine.Ticked += Step;
            }
            if (!playing.Contains(this))
            {
                playing.Add(this);
            }
            return entry;
        }

        private static void Step(float deltaTime)
        {
            foreach (AnimationState state in playing.ToArray())
            {
                if (state.owner == null)
                {
                    playing.Remove(state);
                    continue;
                }
                if (!state.owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (KeyValuePair<int, TrackEntry> pair in new List<KeyValuePair<int, TrackEntry>>(state.tracks))
                {
                    TrackEntry entry = pair.Value;
                    TrackEntry current;
                    if (!state.tracks.TryGetValue(pair.Key, out current) || current != entry)
                    {
                        continue;
                    }
                    entry.time += deltaTime;
                    // A looping entry never raises Complete here, while Spine raises Complete at
                    // the end of each loop. A finished non-looping entry also leaves its track
                    // here, where Spine keeps it current, holding its last frame.
                    if (!entry.loop && entry.time >= TrackEntry.Duration)
                    {
                        state.tracks.Remove(pair.Key);
                        try
                        {
                            entry.RaiseComplete();
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError(e);
                        }
                    }
                }
                if (state.tracks.Count == 0)
                {
                    playing.Remove(state);
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        private AnimationState animationState;

        // Made on first use and tied to this component, so a copied component gets its own.
        public AnimationState state
        {
            get
            {
                if (animationState == null || animationState.owner != this)
                {
                    animationState = new AnimationState(this);
                }
                return animationState;
            }
        }
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        private AnimationState animationState;

        public AnimationState AnimationState
        {
            get
            {
                if (animationState == null || animationState.owner != this)
                {
                    animationState = new AnimationState(this);
                }
                return animationState;
            }
        }
    }
}
