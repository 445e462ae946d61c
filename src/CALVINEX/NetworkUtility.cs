/*
 * Reports no internet only when the tutorial is finished and the device is unreachable; before
 * that, it reports true even offline.
 */
using UnityEngine;

namespace CALVINEX
{
    public class NetworkUtility
    {
        public static bool HasInternet()
        {
            if(Singleton<MRData>.Instance.UserProfile.TutorialProfile.progress == MRTutorialProgress.Finished&&
                Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            return true;
        }
    }
}
