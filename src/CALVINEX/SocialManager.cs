namespace CALVINEX
{
    /// <summary>
    /// The social state GameManager keeps: whether the account was just bound on the server, and
    /// the friends data known for it (MRUILogo merges these friends into the profile).
    /// </summary>
    public class SocialManager
    {
        public bool IsSocialFirstBind;
        public NetResFetchFriendsData SocialData = new NetResFetchFriendsData();
    }
}
