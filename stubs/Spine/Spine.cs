// Stand-in for the Spine runtime (Spine, Spine.Unity), written for this project: no skeleton is drawn;
// animation names with their durations and the slot names are the host's data on the component.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public readonly string name;
        internal readonly float duration;
        public Animation(string name, float duration) { this.name = name; this.duration = duration; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        internal bool loop;
        internal float time;
        internal int completions;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry entry);
        public float TimeScale = 1;
        public event TrackEntryDelegate Complete;
        readonly Func<string, float> m_duration;
        readonly Dictionary<int, TrackEntry> m_tracks = new Dictionary<int, TrackEntry>();

        public AnimationState(Func<string, float> duration) { m_duration = duration; }

        public TrackEntry SetAnimation(int track, string name, bool loop) =>
            m_tracks[track] = new TrackEntry { Animation = new Animation(name, m_duration(name)), loop = loop };

        public TrackEntry GetCurrent(int track) => m_tracks.TryGetValue(track, out var e) ? e : null;

        // Complete is raised each time an entry has run its duration (once for a non-looping one).
        public void Update(float delta)
        {
            foreach (var kv in m_tracks.ToArray())
            {
                var e = kv.Value;
                float d = e.Animation.duration;
                e.time += delta * TimeScale;
                while (GetCurrent(kv.Key) == e && (e.loop || e.completions == 0) && e.time >= d * (e.completions + 1))
                {
                    e.completions++;
                    Complete?.Invoke(e);
                    if (d <= 0) break;
                }
            }
        }
    }

    public class Slot { public bool Visible = true; }

    public class Skeleton
    {
        readonly Func<List<string>> m_names;
        readonly Dictionary<string, Slot> m_slots = new Dictionary<string, Slot>();
        public Skeleton(Func<List<string>> names) { m_names = names; }

        public Slot FindSlot(string name)
        {
            if (m_slots.TryGetValue(name, out var s)) return s;
            return m_names() != null && m_names().Contains(name) ? m_slots[name] = new Slot() : null;
        }
    }
}

namespace Spine.Unity
{
    // What both skeleton components share: the host sets animations (name -> seconds) and slots.
    public abstract class SkeletonComponent : MonoBehaviour
    {
        public Dictionary<string, float> animations = new Dictionary<string, float>();
        public List<string> slots = new List<string>();
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1;
        Spine.AnimationState m_state;
        Skeleton m_skeleton;

        /// <summary>
        /// Durations are looked up by name in the animations dictionary, and an unlisted name
        /// throws ArgumentException from SetAnimation, where the real runtime reads durations from
        /// the skeleton data.
        /// </summary>
        public Spine.AnimationState state => m_state ??= new Spine.AnimationState(n => HostData.Duration(animations, n, name));
        public Spine.AnimationState AnimationState => state;
        public Skeleton skeleton => m_skeleton ??= new Skeleton(() => slots);
        public Skeleton Skeleton => skeleton;

        void Awake() { if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop); }
        void Update() => state.Update(Time.deltaTime * timeScale);
    }

    public class SkeletonAnimation : SkeletonComponent { }

    // The UI skeleton (a Graphic in the real runtime; nothing is drawn here).
    public class SkeletonGraphic : SkeletonComponent { }

    static class HostData
    {
        internal static float Duration(Dictionary<string, float> animations, string anim, string owner) =>
            animations != null && animations.TryGetValue(anim, out var d) ? d
            : throw new ArgumentException($"Animation not found: {anim} (add it to {owner}'s animations)");
    }
}
