// Stand-in for ShareSDK for Unity (cn.sharesdk.unity3d: ShareSDK, ShareContent, PlatformType, ContentType; ResponseState
// is in src): sharing is not available here, so a share does nothing.
namespace cn.sharesdk.unity3d
{
    public enum PlatformType { WeChatMoments }

    public enum ContentType { Image }

    public class ShareContent
    {
        public void SetImagePath(string path) { }
        public void SetShareType(int type) { }
        public void SetTitle(string text) { }
    }

    public class ShareSDK : UnityEngine.MonoBehaviour
    {
        public void ShareContent(PlatformType platform, ShareContent content) { }
    }
}
