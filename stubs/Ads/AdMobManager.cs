// Stand-in for the game's ad service. No ad is shown: a request is logged and counted.
namespace GameResources
{
    public class AdMobManager
    {
        public static readonly AdMobManager instance = new AdMobManager();

        public int interstitialRequests { get; private set; }

        public void ShowInterstitial()
        {
            interstitialRequests++;
            UnityEngine.Debug.Log("Ad: interstitial requested (no ad shown)");
        }
    }
}
