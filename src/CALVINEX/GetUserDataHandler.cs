/*
 * Handles the get-user-data response. ParseReceieve deserialises the JSON straight into an
 * MRUserProfile, and Execute hands it to listeners in a GetUserDataArg when the code is success
 * and the object is a profile.
 */
using UnityEngine;

namespace CALVINEX
{
    public class GetUserDataHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase param, NetCode code)
        {
            GetUserDataArg arg = new GetUserDataArg();
            arg.code = code;
            if (code == NetCode.RespondSuccess)
            {
                if (param != null)
                {
                    // ParseReceieve returns an MRUserProfile or null, so this cast fails only if
                    // Execute was handed some other NetDataBase.
                    MRUserProfile user = param as MRUserProfile;
                    if (user != null)
                    {
                        arg.data = user;
                    }
                    else
                    {
                        Debug.Log("Receive Create UserData Error !");
                    }
                }
                else
                {
                    Debug.Log("Get User Data Param is Null !");
                }
            }
            // Fired whatever the code, so failures reach listeners too.
            Singleton<MREventSystem>.Instance.FireGetUserDataEvent(this, arg);
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase user = null;
            try
            {
                user = JsonUtility.FromJson<MRUserProfile>(param);
            }
            catch (System.Exception ex)
            {
                Debug.Log("Parse userdata error : " + ex.Message);
            }
            return user;
        }
    }
}
