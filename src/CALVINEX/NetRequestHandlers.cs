/*
 * Declares the receipt-check request and reply payloads and NetDataBase, the base they derive
 * from. The NetDataBase constructor stamps each instance with a uuid string.
 */
using UnityEngine;
using System;
using SimpleJson;

namespace CALVINEX
{
    [Serializable]
    public class NetReqCheckReciptData:NetDataBase
    {
        public string itemid;
        public string receipt;
    }

    [Serializable]
    public class NetResCheckReciptData:NetDataBase
    {
        public bool success;    // success or not.
        public string itemid;   // returned itemid
    }

    [Serializable]
    public class NetDataBase
    {
        public string uuid;
        public NetDataBase()
        {
            object o1 = new object();
            uuid = o1.GetHashCode().ToString();
        }
    }

}
