// Stand-in for DragonBones' EventObject: what an armature event hands to its listeners.
namespace DragonBones
{
    public class EventObject
    {
        public const string START = "start";
        public const string COMPLETE = "complete";
        public const string FRAME_EVENT = "frameEvent";

        public string type;

        /// <summary>The frame event's name; null for START and COMPLETE.</summary>
        public string name;

        public AnimationState animationState;

        internal EventObject(string type, AnimationState animationState)
        {
            this.type = type;
            this.animationState = animationState;
        }
    }
}
