/*
 * Handles the update-user-data reply. ParseReceieve reads it into NetResUpdateUserData, and on
 * success Execute copies the reply's time into the profile's Date before raising the
 * update-profile event with the code and the reply.
 */
using UnityEngine;

namespace CALVINEX
{
    [System.Serializable]
    public class NetResUpdateUserData : NetDataBase
    {
        public bool isSync;
        public long time;
    }

    public class UpdateUserDataHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            UpdateProfileArg arg = new UpdateProfileArg();
            arg.code = code;
            if (code == NetCode.RespondSuccess)
            {
                NetResUpdateUserData restdata = data as NetResUpdateUserData;
                if (restdata != null)
                {
                    arg.data = restdata;

                    // The profile Date is written before the event fires, so its handlers already
                    // see the new value.
                    Singleton<MRData>.Instance.UserProfile.Date = restdata.time;
                }
            }
            Singleton<MREventSystem>.Instance.FireUpdateProfileEvent(this, arg);
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase data = null;
            try
            {
                Debug.Log("Start Parse Update UserData Receieve string :");
                data = JsonUtility.FromJson<NetResUpdateUserData>(param);
            }
            catch (System.Exception ex)
            {
                Debug.Log("Parse UpdateUserData Exception : " + ex.Message);
            }
            return data;
        }
    }
}
