// Stand-in for the game's ad service (rewarded and interstitial ads): no ads are shown here, the
// stand-in prints which one would be.
using UnityEngine;

public class adController : MonoBehaviour
{
    public static adController current;

    // Whether a rewarded ad is ready; the scene or a test may turn it off.
    public bool incentivizedAvailable = true;

    void Awake()
    {
        current = this;
    }

    public bool isIncentivizedAvailable()
    {
        return incentivizedAvailable;
    }

    public void ShowIncentivizedAdForTRY(int skinId)
    {
        Debug.Log("Ad shown: rewarded, to try skin " + skinId);
    }

    public void showAd()
    {
        Debug.Log("Ad shown: interstitial");
    }
}
