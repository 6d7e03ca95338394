// Stand-in for DragonBones' Animation and AnimationState: plays nothing, only reports START and COMPLETE.
namespace DragonBones
{
    public class AnimationState
    {
        public string name;

        /// <summary>Length of one play in seconds; blank art has none.</summary>
        public float totalTime;

        /// <summary>0 or less plays on without end.</summary>
        public int playTimes;
    }

    public class Animation
    {
        readonly UnityArmatureComponent armature;
        AnimationState state;
        bool playing;
        bool started;
        float time;

        internal Animation(UnityArmatureComponent armature)
        {
            this.armature = armature;
        }

        /// <summary>
        /// Reports START on the armature's next frame, then COMPLETE once playTimes plays have run
        /// (at once for blank art). With playTimes 0 or -1 it plays on, and only START comes.
        /// </summary>
        public AnimationState Play(string animationName, int playTimes = -1)
        {
            state = new AnimationState { name = animationName, playTimes = playTimes };
            playing = true;
            started = false;
            time = 0f;
            return state;
        }

        public void Stop(string animationName = null)
        {
            if (animationName == null || state?.name == animationName)
                playing = false;
        }

        /// <summary>Shows the animation at the given progress and stops there, reporting nothing.</summary>
        public AnimationState GotoAndStopByProgress(string animationName, float progress = 0f)
        {
            state = new AnimationState { name = animationName };
            playing = false;
            return state;
        }

        internal void AdvanceTime(float passedTime)
        {
            if (!playing)
                return;
            var current = state;
            if (!started)
            {
                started = true;
                armature.DispatchDBEvent(EventObject.START, new EventObject(EventObject.START, current));
                return;
            }
            time += passedTime;
            if (current.playTimes > 0 && time >= current.totalTime * current.playTimes)
            {
                playing = false;
                armature.DispatchDBEvent(EventObject.COMPLETE, new EventObject(EventObject.COMPLETE, current));
            }
        }
    }
}
