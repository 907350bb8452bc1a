/*
 * Shows a rewarded ad and gives its reward only when the ad reports it was finished: coins with a
 * coin effect when AdsType is FreeCoins, or the daily gift when it is DailyReward.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Immortal : Singleton<Immortal>
{
    public enum AdsTypes
    {
        FreeCoins = 0,
        DailyReward = 1
    }

    /// <summary>
    /// Set this before calling ShowUnityRewardedAd; a value outside AdsTypes gives no reward.
    /// </summary>
    [HideInInspector]
    public int AdsType = 0;

    public void ShowUnityRewardedAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show("rewardedVideo", options);
    }

    /// <summary>
    /// Only an ad watched to the end gives its reward.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        if (result != ShowResult.Finished)
            return;

        if (AdsType == (int)AdsTypes.FreeCoins)
        {
            GameManager.Instance.AddCoin(ResourcesManager.Instance.adsReward, () =>
            {
                StartCoroutine(HomeManager.Instance.ShowCoinFx());
            });
        }
        else if (AdsType == (int)AdsTypes.DailyReward)
        {
            GiftManager.Instance.RewardDaily();
        }
    }
}
