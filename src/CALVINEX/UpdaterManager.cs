using System;
using System.Collections;
using UnityEngine;

namespace CALVINEX
{
    /// <summary>
    /// Hot update of the asset bundles. This build names no update server, so a check connects to
    /// nothing, downloads nothing and reports that no update was made; the game goes on with the
    /// assets it has (MRUILogo.ExecuteAfterUpdate).
    /// </summary>
    public class UpdaterManager : Singleton<UpdaterManager>
    {
        public bool Connecting { get; private set; }

        public bool Updating { get; private set; }

        public float HadDownLoadSize { get; private set; }

        public float TotalUpdateSize { get; private set; }

        /// <summary>
        /// wifi: downloads may start without asking. The result comes on the next frame.
        /// </summary>
        public void CheckUpdate(Action<bool> onFinish, bool wifi)
        {
            StartCoroutine(Check(onFinish));
        }

        private IEnumerator Check(Action<bool> onFinish)
        {
            Connecting = true;
            yield return null;
            Connecting = false;
            Debug.Log("UpdaterManager: no update server, keeping the built-in assets");
            onFinish(false);
        }
    }
}
