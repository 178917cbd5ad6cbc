// Stand-ins for the ad services (Google Mobile Ads and Unity Ads), not rebuilt: they show no ad and
// count the calls, where the host can read them.
using UnityEngine;

public class GoogleMobileAdsDemoScript : MonoBehaviour {

	public int bannersRequested;

	public void RequestBanner () {
		bannersRequested++;
	}
}

public class UnityAdsExit : MonoBehaviour {

	public int rewardedAdsShown;

	public void ShowRewardedAd () {
		rewardedAdsShown++;
	}
}
