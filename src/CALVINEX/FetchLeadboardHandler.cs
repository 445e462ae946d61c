/*
 * Handles the leaderboard-fetch response. ParseReceieve turns the response JSON into a
 * NetResFetchLeadboard, and Execute puts the result code, and that object on success, into a
 * FetchLeadboardInfoArg for the MREventSystem singleton.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace CALVINEX
{
    public class FetchLeadboardHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            FetchLeadboardInfoArg arg = new FetchLeadboardInfoArg();
            arg.code = code;
            if (code == NetCode.RespondSuccess)
            {
                NetResFetchLeadboard restData = data as NetResFetchLeadboard;
                // A parse exception in ParseReceieve yields null here, so info stays unset while
                // the code still reads success.
                if (restData != null)
                {
                    arg.info = restData;
                }
                Debug.Log("Fetch Leadboar Success !!");
            }
            // Fired for every code, not only success, so listeners should check arg.code before
            // reading info.
            Singleton<MREventSystem>.Instance.FireFetchLeadboardEvent(this, arg);
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase data = null;
            try
            {
                data = JsonUtility.FromJson<NetResFetchLeadboard>(param);
            }
            catch (System.Exception ex)
            {
                Debug.Log("Parse fetch leadboard Data Exception : " + ex.Message);
            }
            return data;
        }
    }
}
