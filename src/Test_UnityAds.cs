/*
 * Manual test screen for the Unity Ads provider. Start registers a UnityADS with Core.ADSMgr and
 * Update pumps the manager every frame. OnGUI shows a play button for the video and rewarded video
 * ads once each is ready, or a waiting label until then.
 */
using UnityEngine;
using Base;

/// <summary>
/// test unity ad
/// </summary>
public class Test_UnityAds : MonoBehaviour
{
    private int buttonWidth = 360;
    private int buttonHeight = 80;

    private void Start()
    {
        Core.ADSMgr.RegisterADS(new UnityADS());
    }

    private void Update()
    {
        Core.ADSMgr.Update();
    }

    private void OnGUI()
    {
        int center_x = (Screen.width - buttonWidth) / 2;
        int center_y = (Screen.height - buttonHeight) / 2;

        if (Core.ADSMgr.IsVideoAdReady(UnityADS.ID))
        {
            // The two rows sit one button height plus 10 px above and below centre. With center_y
            // 500 and height 80 they land at y 410 and 590.
            if (GUI.Button(new Rect(center_x, center_y - buttonHeight - 10, buttonWidth, buttonHeight), "PlayVideoAd"))
            {
                Core.ADSMgr.PlayVideoAd(UnityADS.ID);
            }
        }
        else
        {
            GUI.Label(new Rect(center_x, center_y - buttonHeight - 10, buttonWidth, buttonHeight), "Request VideoAd ...");
        }

        if (Core.ADSMgr.IsRewardedVideoAdReady(UnityADS.ID))
        {
            if (GUI.Button(new Rect(center_x, center_y + buttonHeight + 10, buttonWidth, buttonHeight), "PlayRewardedVideoAd"))
            {
                Core.ADSMgr.PlayRewardedVideoAd(UnityADS.ID, (int result) => { Debug.Log(UnityADS.LogPrefix + "PlayRewardedVideoAd Return : " + result); });
            }
        }
        else
        {
            GUI.Label(new Rect(center_x, center_y + buttonHeight + 10, buttonWidth, buttonHeight), "Request RewardedVideoAd ...");
        }
    }
}
