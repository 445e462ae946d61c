// Stand-in for the shadow plug-in's FS_ShadowManager: the shared manager object, made on first use; no shadows are drawn.
using UnityEngine;

public class FS_ShadowManager : MonoBehaviour
{
    private static FS_ShadowManager manager;

    public static FS_ShadowManager Manager()
    {
        if (manager == null)
            manager = new GameObject("FS_ShadowManager").AddComponent<FS_ShadowManager>();
        return manager;
    }
}
