/*
 * Defines the notice payload and handles the notification response. ParseReceieve turns JSON into
 * NetResGetNotification with its notices list, and Execute forwards the code, and that object on
 * success, in a GetNotificationArg event.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CALVINEX
{
    [System.Serializable]
    public class NotificationData
    {
        public string title;
        public string pic;
        /// <summary>
        /// starttime and endtime are read as plain longs from the JSON and are not converted here.
        /// </summary>
        public long starttime;
        public long endtime;
        public string content;
    }

    [System.Serializable]
    public class NetResGetNotification : NetDataBase
    {
        public List<NotificationData> notices;
    }

    public class GetNotificationHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            GetNotificationArg arg = new GetNotificationArg();
            arg.code = code;
            if (code == NetCode.RespondSuccess)
            {
                NetResGetNotification noticeData = data as NetResGetNotification;
                // A null here covers both a missing response and a parse failure in ParseReceieve,
                // so this log cannot tell them apart.
                if (noticeData != null)
                {
                    arg.notice = noticeData;
                }
                else
                {
                    Debug.LogError("Get Notification Param Is Null !!");
                }
            }
            Singleton<MREventSystem>.Instance.FireGetNotificationEvent(this, arg);
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase data = null;
            try
            {
                data = JsonUtility.FromJson<NetResGetNotification>(param);
            }
            catch (System.Exception ex)
            {
                Debug.Log("Parse Get Notification Exception : " + ex.Message);
            }
            return data;
        }
    }
}
