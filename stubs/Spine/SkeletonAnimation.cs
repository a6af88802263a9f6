// Stand-in for spine-unity (namespace Spine.Unity): the SkeletonAnimation component, which advances
// its AnimationState in Update (so nothing completes while it is disabled or destroyed), and the
// SkeletonDataAsset it plays.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject { }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        public bool loop;

        Spine.AnimationState _state;
        Skeleton _skeleton;

        public Spine.AnimationState state { get { Initialize(false); return _state; } }
        public Skeleton skeleton { get { Initialize(false); return _skeleton; } }

        // Plays the named animation on track 0 with the loop setting.
        public string AnimationName
        {
            get { var entry = state.GetCurrent(0); return entry == null ? null : entry.name; }
            set { state.SetAnimation(0, value, loop); }
        }

        // A copy made by Instantiate still holds the original's state; it gets its own here.
        public void Initialize(bool overwrite)
        {
            if (!overwrite && _state != null && _state.owner == (object)this) return;
            _state = new Spine.AnimationState { owner = this };
            _skeleton = new Skeleton();
        }

        void Awake() { Initialize(false); }

        void Update() { state.Update(Time.deltaTime * timeScale); }
    }
}
