// Stand-in for the Pangle SDK's rewarded and full screen video ads: showing one plays it to the end and closes it.
using System;

namespace ByteDance.Union
{
    public sealed class RewardVideoAd : IDisposable
    {
        IRewardAdInteractionListener listener;
        bool disposed;

        public void SetRewardAdInteractionListener(IRewardAdInteractionListener listener) => this.listener = listener;

        public void SetDownloadListener(IAppDownloadListener listener)
        {
        }

        /// <summary>Reports show, video complete, reward verified and close, one per frame.</summary>
        public void ShowRewardVideoAd()
        {
            var l = listener;
            AdFrames.Run(
                () => { if (!disposed) l?.OnAdShow(); },
                () => { if (!disposed) l?.OnVideoComplete(); },
                () => { if (!disposed) l?.OnRewardVerify(true, 0, ""); },
                () => { if (!disposed) l?.OnAdClose(); });
        }

        public void Dispose() => disposed = true;
    }

    public sealed class FullScreenVideoAd : IDisposable
    {
        IFullScreenVideoAdInteractionListener listener;
        bool disposed;

        public void SetFullScreenVideoAdInteractionListener(IFullScreenVideoAdInteractionListener listener) => this.listener = listener;

        public void SetDownloadListener(IAppDownloadListener listener)
        {
        }

        /// <summary>Reports show, video complete and close, one per frame.</summary>
        public void ShowFullScreenVideoAd()
        {
            var l = listener;
            AdFrames.Run(
                () => { if (!disposed) l?.OnAdShow(); },
                () => { if (!disposed) l?.OnVideoComplete(); },
                () => { if (!disposed) l?.OnAdClose(); });
        }

        public void Dispose() => disposed = true;
    }

    /// <summary>Template ("express") rewarded ad; the stand-in never loads one.</summary>
    public sealed class ExpressRewardVideoAd
    {
    }

    /// <summary>Template ("express") full screen ad; the stand-in never loads one.</summary>
    public sealed class ExpressFullScreenVideoAd
    {
    }
}
