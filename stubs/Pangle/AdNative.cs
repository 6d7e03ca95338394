// Stand-in for the Pangle SDK's AdNative: every load succeeds and the video is cached at once.
namespace ByteDance.Union
{
    public sealed class AdNative
    {
        public void LoadRewardVideoAd(AdSlot slot, IRewardVideoAdListener listener)
        {
            var ad = new RewardVideoAd();
            AdFrames.Run(() => listener.OnRewardVideoAdLoad(ad), () => listener.OnRewardVideoCached());
        }

        public void LoadFullScreenVideoAd(AdSlot slot, IFullScreenVideoAdListener listener)
        {
            var ad = new FullScreenVideoAd();
            AdFrames.Run(() => listener.OnFullScreenVideoAdLoad(ad), () => listener.OnFullScreenVideoCached());
        }
    }
}
