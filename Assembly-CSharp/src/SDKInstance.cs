/*
 * Loads and shows rewarded and full-screen video ads through the ad SDK and reports each outcome
 * to hotfix code. Start sets the static Instance and starts SDK initialization, and the init
 * callback preloads a reward ad. Load requests pass listener objects to the SDK, and these store
 * the loaded ad in rewardAd or fullScreenVideoAd on Instance. Interaction listeners clear that
 * field when the ad closes and call OnAdClose with "succ" or "fail", together with the tag that
 * ShowAd saved in arg_ad. Instance must be assigned before any SDK callback runs, because the
 * static callback and the listeners reach the component only through it.
 */
using UnityEngine;
using static PangleBase;
using ByteDance.Union;

public class SDKInstance : MonoBehaviour
{

	public static string rewardText="奖励已发放";

    //运行时参数
	public static SDKInstance Instance;

	//iOS
	public const string appID_iOS = "YOUR_IOS_APP_ID";


	/// <summary>
	/// These hold the ads that are loaded and ready to show, and null means nothing is ready. Load
	/// listeners fill them, while close handlers and DisposeAds set them back to null.
	/// </summary>
	private ByteDance.Union.FullScreenVideoAd fullScreenVideoAd;
	private ByteDance.Union.RewardVideoAd rewardAd;

    private AdNative _mTTAdNative;

    /// <summary>
    /// Gets the adNative
    /// </summary>
    private AdNative AdNative {
        // The native loader is created on first use and then reused, but the permission request
        // runs on every access, not only the first.
        get
        {
            if(_mTTAdNative == null) {
                _mTTAdNative = SDK.CreateAdNative();
            }
            SDK.RequestPermissionIfNecessary();
            return _mTTAdNative;
        }
    }

	/// <summary>
	/// This runs when SDK initialization finishes and preloads a reward ad whatever success
	/// reports, so a failed init still tries a load.
	/// </summary>
	static void callbackmethod(bool success, string message)
	{
		Debug.Log("`````````````````初始化``````" + success+"-----"+message);
		Instance.LoadAd();
	}

    void Start()
    {
        Debug.Log("`````````````````Start SDKInstance``````");
        // It is assigned before InitializeSDK so that callbackmethod, and every listener after it,
        // finds a non-null Instance.
        Instance= this;

		ByteDance.Union.Pangle.InitializeSDK(new PangleInitializeCallBack(callbackmethod));
    }

	public int getScreenOrientationConfig()
	{
		return 0;
	}
	/// <summary>
	/// This disposes and nulls both held ads, and LoadExpressRewardAd calls it first, so loading a
	/// reward ad also discards a loaded full-screen ad.
	/// </summary>
	public void DisposeAds()
	{
		if(fullScreenVideoAd!=null)
		{
			fullScreenVideoAd.Dispose();
			fullScreenVideoAd=null;
		}
		if(rewardAd!=null)
		{
			rewardAd.Dispose();
			rewardAd=null;
		}
	}



	public void LoadExpressFullScreenVideoAd()
	{
        //dispose all ad
        if(fullScreenVideoAd!=null)
		{
			fullScreenVideoAd.Dispose();
			fullScreenVideoAd=null;
		}
		string codeId="";
		if(getScreenOrientationConfig()==1)
		{
			codeId="YOUR_FULLSCREEN_CODE_ID";
		}
		else
		{
			codeId="YOUR_FULLSCREEN_CODE_ID";
		}

		AdSlot slot = new AdSlot.Builder()
			.SetCodeId(codeId) //广告位id
			.SetSupportDeepLink(true)
			.SetImageAcceptedSize(1080, 1920) //这个参数设置即可，不影响个性化模板广告的size
			.SetOrientation(AdOrientation.Horizontal) //必填参数，期望视频的播放方向
			.Build();

		// The result arrives later in FullScreenVideoAdListener, which stores the ad in
		// fullScreenVideoAd, so a show before that callback finds null.
		AdNative.LoadFullScreenVideoAd(slot, new FullScreenVideoAdListener());
	}
	
	public void ShowExpressFullScreenVideoAd()
	{
		// With no loaded ad, this starts a load and reports "fail" at once instead of waiting, so
		// the caller has to try the show again later.
		if (fullScreenVideoAd == null)
		{
			Debug.LogError("请先加载广告");
			LoadExpressFullScreenVideoAd();
			Instance.OnAdClose("fail");
			return;
		}

		fullScreenVideoAd.ShowFullScreenVideoAd();
	}

	public void LoadExpressRewardAd()
	{

		// The request for a new ad goes out only after any held ad has been dropped, so rewardAd
		// stays null until OnRewardVideoAdLoad fires.
		DisposeAds();

		if (rewardAd != null)
		{
            //在不是预加载的情况下，弹出视频之前，先dispose之前的广告。
            rewardAd.Dispose();
			rewardAd=null;
		}
		string codeId="YOUR_REWARD_CODE_ID";
		AdSlot slot = new AdSlot.Builder()
			.SetCodeId(codeId) //广告位id
			.SetSupportDeepLink(true)
			.SetImageAcceptedSize(1080, 1920)
			.SetUserID("user123") //用户id,必传参数
			.SetMediaExtra("media_extra") //附加参数，可选
			.SetOrientation(AdOrientation.Vertical) //必填参数，期望视频的播放方向
			.Build();
		//调用广告加载的方法
		AdNative.LoadRewardVideoAd(slot, new RewardVideoAdListener());
	}

	public void ShowExpressRewardAd()
	{

		// This follows the same fallback as the full-screen path: with no ad ready, it starts a
		// fresh load and reports a "fail" close straight away.
		if (rewardAd == null)
		{
			LoadExpressRewardAd();
			Instance.OnAdClose("fail");

            Debug.LogError("请先加载广告");
			return;
		}

        rewardAd.ShowRewardVideoAd();
	}


    public void LoadAd()
	{
        // Loading early means the first ShowAd after init can find a ready rewardAd instead of
        // failing.
        LoadExpressRewardAd();
    }

    //播放广告.
    public void ShowAd(string ad)
    {
        // The tag is kept in a static field so that the close callback, which the SDK sends later,
        // can report which request finished. A second ShowAd before that close overwrites the tag.
        arg_ad = ad;
        ShowExpressRewardAd();
    }

    static string arg_ad = "";

    /// <summary>
    /// status is "succ" or "fail". It is forwarded with the request tag to
    /// Hotfix.AdSDKCalls.OnAdClose through the loader beside this component: ILRuntime, or
    /// reflection where RefAssemblyEnterpoint started the game.
    /// </summary>
    public void OnAdClose(string status)
    {
        if (GetComponent<RefAssemblyEnterpoint>())
            RefAssemblyEnterpoint.CallRefMethod_P2("Hotfix.AdSDKCalls", "OnAdClose", arg_ad, status);
        else
            ILRuntimeEnterpoint.CallILMethod_P2("Hotfix.AdSDKCalls", "OnAdClose", arg_ad, status);
    }

#region 下载听

    /// <summary>
    /// Each of these methods only logs download progress and changes no state.
    /// </summary>
    private class AppDownloadListener : IAppDownloadListener
    {
        public void OnIdle()
        {
        }

        public void OnDownloadActive(long totalBytes, long currBytes, string fileName, string appName)
		{
			Debug.Log("下载中，点击下载区域暂停");
		}

		public void OnDownloadPaused(long totalBytes, long currBytes, string fileName, string appName)
		{
			Debug.Log("下载暂停，点击下载区域继续");
		}

        public void OnDownloadFailed(long totalBytes, long currBytes, string fileName, string appName)
        {
            Debug.LogError("下载失败，点击下载区域重新下载");
		}

        public void OnDownloadFinished(long totalBytes, string fileName, string appName)
        {
            Debug.Log("下载完成，点击下载区域重新下载");
		}

        public void OnInstalled(string fileName, string appName)
        {
            Debug.Log("安装完成，点击下载区域打开");
        }
    }

#endregion

#region         广告剧场听

    private class FullScreenVideoAdListener : IFullScreenVideoAdListener
    {
        /// <summary>
        /// Load errors are only logged, so fullScreenVideoAd stays null and the next show reloads
        /// and reports "fail".
        /// </summary>
        public void OnError(int code, string message)
        {
            Debug.LogError("OnFullScreenError: " + message + "");
        }

        //广告加载回调
        public void OnFullScreenVideoAdLoad(FullScreenVideoAd ad)
        {
            Debug.Log("OnFullScreenAdLoad");
            //设置全屏视频广告的交互回调
            ad.SetFullScreenVideoAdInteractionListener(new FullScreenAdInteractionListener());

            //设置下载回调
			ad.SetDownloadListener(new AppDownloadListener());

            // From this point ShowExpressFullScreenVideoAd can play the ad.
            Instance.fullScreenVideoAd = ad;
		}
		public void OnExpressFullScreenVideoAdLoad(ExpressFullScreenVideoAd ad)
		{
			
		}

        //视频在终端缓存成功回调
        public void OnFullScreenVideoCached()
        {
            Debug.Log("OnFullScreenVideoCached");
        }
    }

    //全面屏 ExpressFullScreenVideoAdListener
    private class ExpressFullScreenVideoAdListener : IFullScreenVideoAdListener
    {
        public void OnError(int code, string message)
        {
            Debug.LogError("OnFullScreenError: " + message + "");
        }

        //广告加载回调
        public void OnFullScreenVideoAdLoad(FullScreenVideoAd ad)
        {
            Debug.Log("OnFullScreenAdLoad");
            //设置全屏视频广告的交互回调
            ad.SetFullScreenVideoAdInteractionListener(new FullScreenAdInteractionListener());

            //设置下载回调
			ad.SetDownloadListener(new AppDownloadListener());

            Instance.fullScreenVideoAd = ad;
        }

        public void OnExpressFullScreenVideoAdLoad(ExpressFullScreenVideoAd ad)
        {
            
        }

        //视频在终端缓存成功回调
        public void OnFullScreenVideoCached()
        {
            Debug.Log("OnFullScreenVideoCached");
        }
    }

    private class FullScreenAdInteractionListener : IFullScreenVideoAdInteractionListener
    {
        public void OnAdShow()
        {
            Debug.Log("fullScreenVideoAd show");
        }

        public void OnAdVideoBarClick()
        {
            Debug.Log("fullScreenVideoAd bar click");
        }

        //视频广告关闭回调
        public void OnAdClose()
        {
            Debug.Log("fullScreenVideoAd close");
            // The field is cleared before reporting so that the next show needs a fresh load.
            // Full-screen closes report "succ" with no reward check.
            Instance.fullScreenVideoAd = null;
			Instance.OnAdClose("succ");
		}

        //视频广告播放完成回调
        public void OnVideoComplete()
        {
            Debug.Log("fullScreenVideoAd complete");
        }

        public void OnVideoError() {
            Debug.Log("fullScreenVideoAd OnVideoError");
			// A playback error reports "fail" but leaves fullScreenVideoAd set.
			Instance.OnAdClose("fail");
		}

        public void OnSkippedVideo()
        {
            Debug.Log("fullScreenVideoAd OnSkippedVideo");
        }
    }
#endregion

#region         激励剧场听

    private class RewardVideoAdListener : IRewardVideoAdListener
    {
        public void OnError(int code, string message)
        {
            // A failed reward load leaves rewardAd null, so ShowExpressRewardAd reloads and
            // reports "fail".
            Debug.LogError("OnRewardError: " + message + "");
        }

        //广告加载回调
        public void OnRewardVideoAdLoad(RewardVideoAd ad)
        {
            Debug.Log("OnRewardVideoAdLoad");
            //设置激励视频广告的交互回调
            ad.SetRewardAdInteractionListener(new RewardAdInteractionListener());

            //设置下载回调
            ad.SetDownloadListener(new AppDownloadListener());
            // The stored ad is what ShowExpressRewardAd plays next.
            Instance.rewardAd = ad;
        }

        public void OnExpressRewardVideoAdLoad(ExpressRewardVideoAd ad)
        {
			
        }


        //视频在终端缓存成功回调
        public void OnRewardVideoCached()
        {
            Debug.Log("OnRewardVideoCached");
        }

        
    }

    //ExpressRewardVideoAdListener
    private class ExpressRewardVideoAdListener : IRewardVideoAdListener
    {
        public void OnError(int code, string message)
        {
            Debug.LogError("OnRewardError: " + message + "");
        }

        //广告加载回调
        public void OnRewardVideoAdLoad(RewardVideoAd ad)
        {
            Debug.Log("OnRewardVideoAdLoad");
            //设置激励视频广告的交互回调
            ad.SetRewardAdInteractionListener(new RewardAdInteractionListener());

            //设置下载回调
            ad.SetDownloadListener(new AppDownloadListener());

            Instance.rewardAd = ad;
        }
        public void OnExpressRewardVideoAdLoad(ExpressRewardVideoAd ad)
        {
            
        }

        //视频在终端缓存成功回调
        public void OnRewardVideoCached()
        {
            Debug.Log("OnExpressRewardVideoCached");
        }

        
    }

    private class RewardAdInteractionListener : IRewardAdInteractionListener
    {
        /// <summary>
        /// Each loaded reward ad gets its own listener, so this flag starts false for every ad, and
        /// only OnRewardVerify sets it.
        /// </summary>
        bool verified;

        public void OnAdShow()
        {
            Debug.Log("rewardVideoAd show");
        }

        public void OnAdVideoBarClick()
        {
            Debug.Log("rewardVideoAd bar click");
        }

        //视频广告关闭回调
        public void OnAdClose()
        {
            Debug.Log("rewardVideoAd close");
            Instance.rewardAd = null;
			// "succ" only once OnRewardVerify has verified the reward, so an ad closed early pays nothing.
			Instance.OnAdClose(verified ? "succ" : "fail");
		}

        //视频广告播放完成回调
        public void OnVideoComplete()
        {
            Debug.Log("rewardVideoAd complete");
        }

        public void OnVideoError()
        {
            Debug.LogError("rewardVideoAd error");
			// This reports "fail" whatever verified holds and leaves rewardAd set.
			Instance.OnAdClose("fail");
		}

        //传递激励验证结果
        public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
        {
			Debug.Log("verify:" + rewardVerify + " amount:" + rewardAmount + " name:" + rewardName);
			// The latest verdict wins. For example, true followed by false makes the later close
			// report "fail".
			verified = rewardVerify;
        }
    }
#endregion
}
