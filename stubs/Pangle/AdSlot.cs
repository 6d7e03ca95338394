// Stand-in for the Pangle SDK's AdSlot: the request of one ad placement.
namespace ByteDance.Union
{
    public enum AdOrientation
    {
        Vertical,
        Horizontal,
    }

    public sealed class AdSlot
    {
        /// <summary>
        /// Nothing reads these fields here; the real SDK sends the slot's settings with its native
        /// ad request.
        /// </summary>
        internal string CodeId;
        internal bool SupportDeepLink;
        internal int ImageAcceptedWidth;
        internal int ImageAcceptedHeight;
        internal string UserID;
        internal string MediaExtra;
        internal AdOrientation Orientation;

        public sealed class Builder
        {
            readonly AdSlot slot = new AdSlot();

            public Builder SetCodeId(string codeId) { slot.CodeId = codeId; return this; }
            public Builder SetSupportDeepLink(bool support) { slot.SupportDeepLink = support; return this; }
            public Builder SetImageAcceptedSize(int width, int height) { slot.ImageAcceptedWidth = width; slot.ImageAcceptedHeight = height; return this; }
            public Builder SetUserID(string userId) { slot.UserID = userId; return this; }
            public Builder SetMediaExtra(string extra) { slot.MediaExtra = extra; return this; }
            public Builder SetOrientation(AdOrientation orientation) { slot.Orientation = orientation; return this; }
            public AdSlot Build() => slot;
        }
    }
}
