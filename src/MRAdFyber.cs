/*
 * Holds ad settings and a finish event that outside code subscribes to. MRStart copies the crystal
 * reward for an ad from the currency data into the static adRewardCrystal.
 */
using UnityEngine;


public class MRAdFyber : Singleton<MRAdFyber>
{
	public string appId = "YOUR_APP_ID";
	public string userId = "test";
	public string securityToken = "YOUR_SECURITY_TOKEN";
	
	public bool isShowAd = false;
    /// <summary>
    /// The value is static, so it is shared by all instances and can be read without the singleton.
    /// It stays 0 until MRStart runs.
    /// </summary>
    public static int adRewardCrystal = 0;

    public delegate void adFinish(MRAdFormat adformat,bool finish,int value);


    private event adFinish mn = null;

    /// <summary>
    /// The add and remove accessors only forward handlers to the private event mn.
    /// </summary>
    public event adFinish AdFinishedSuccess
    {
        add { mn += value; }
        remove { mn -= value; }
    }


    public void MRStart()
    {
        // Takes the rank-0 entry of the goods returned for type 3 and reads its FatigueCrystals.
        // This requires CurrencyInfoMgr to be loaded before the call.
        adRewardCrystal = CurrencyInfoMgr.GetInstance().GetGoodsBytype(3).GetInfoByRank(0).FatigueCrystals;
    }


	public void OnNativeExceptionReceivedFromSDK( string message ) {

	}


    private void RequestAd()
    {
    }


	public void ShowOfferWall() {
    }

	
	public bool ShowVideo() {
        return false;
	}

	public void ShowInterstitial() {
	}
     
    private void RequestAd(MRAdFormat adformat)
    {
    }

}
