// Stand-in for the Google Mobile Ads interstitial that GameManager.ProccessBack shows through
// OnEnable(): no ad network; it says that it showed one.
using UnityEngine;

public class GoogleMobileAdsInterstitialDemo : MonoBehaviour
{
    /// <summary>How many interstitials it has shown.</summary>
    public int shown;

    public void OnEnable()
    {
        shown++;
        Debug.Log("[ads stand-in] interstitial shown");
    }
}
