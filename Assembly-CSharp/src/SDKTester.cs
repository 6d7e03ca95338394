/*
 * Adds an SDKInstance component at Start. The two public methods forward requests to load and show
 * a full-screen video ad to SDKInstance.Instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Coldfix;

public class SDKTester : MonoBehaviour
{
    private void Start()
    {
        gameObject.AddComponent<SDKInstance>();
    }

    void Update()
    {
    }

    public void LoadExpressFullScreenVideoAd()
    {
        SDKInstance.Instance.LoadExpressFullScreenVideoAd();
    }
    public void ShowExpressFullScreenVideoAd()
    {
        SDKInstance.Instance.ShowExpressFullScreenVideoAd();
    }
}
