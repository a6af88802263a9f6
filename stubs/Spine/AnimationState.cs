// Stand-in for the Spine runtime (namespace Spine): AnimationState, TrackEntry and Skeleton. There is
// no skeleton data, so every animation lasts one frame: an entry completes on the first update
// after the frame it started in (a looping one completes again on every update), and an entry
// queued by AddAnimation starts when the one before it completes.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        internal string name;
        internal bool loop, completed;
        internal int startFrame;
        public float trackTime;   // seconds this entry has been playing

        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnComplete()
        {
            completed = true;
            if (Complete != null) Complete(this);
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        internal object owner;    // the component the state was made for
        // Per track: the current entry first, then the queued ones.
        readonly Dictionary<int, List<TrackEntry>> tracks = new Dictionary<int, List<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { name = animationName, loop = loop, startFrame = Time.frameCount };
            tracks[trackIndex] = new List<TrackEntry> { entry };
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            List<TrackEntry> queue;
            if (!tracks.TryGetValue(trackIndex, out queue)) return SetAnimation(trackIndex, animationName, loop);
            var entry = new TrackEntry { name = animationName, loop = loop };
            queue.Add(entry);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            List<TrackEntry> queue;
            return tracks.TryGetValue(trackIndex, out queue) ? queue[0] : null;
        }

        internal void Update(float delta)
        {
            foreach (var queue in new List<List<TrackEntry>>(tracks.Values))
            {
                var current = queue[0];
                if (current.startFrame >= Time.frameCount) continue;
                current.trackTime += delta;
                if (current.loop || !current.completed) current.OnComplete();
                if (queue.Count > 1 && queue[0] == current)
                {
                    queue.RemoveAt(0);
                    queue[0].startFrame = Time.frameCount;
                }
            }
        }
    }

    public class Skeleton
    {
        // No bones or slots: the setup pose is the only pose there is.
        public void SetToSetupPose() { }
    }
}
