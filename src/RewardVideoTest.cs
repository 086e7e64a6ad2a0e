/*
 * Shows a rewarded video from the configured zone only when it is ready, and logs a localized
 * message for the outcome.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class RewardVideoTest : MonoBehaviour
{
	private static System.Action<ShowResult> pm;
	
	public void CallRewardVideo()
	{	
		bool isReady = Advertisement.IsReady(GameController.Instance.Configuration.RewardPromoVideoZone);

		Debug.Log(isReady ? "AvailableAd" : "Ad not available");

		if (isReady)
		{
			// The callback only logs. Finished, Failed and any other result each log a different
			// localized key, and no reward is granted here.
			var options = new ShowOptions { resultCallback = (results) => { 
				switch(results)
				{
					case ShowResult.Failed:
						Debug.Log(LanguageManager.Get("NOTIFICATION_FAIL_VIDEO"));
					break;
					case ShowResult.Finished: 
						Debug.Log(LanguageManager.Get("NOTIFICATION_RECEIVEGOLD"));
					break;
					default: 
						Debug.Log(LanguageManager.Get("NOTIFICATION_VIDEO_NOT_WATCHED"));
					break;
				}
			} };

			Advertisement.Show(GameController.Instance.Configuration.RewardPromoVideoZone, options);
		}
	}
}
