/*
 * Payloads for the MREventSystem events. Each derives from NetEventArgs, so every listener can
 * check the result code before touching the reply object, which sits in a field named data, info
 * or notice depending on the class.
 */
using System;

namespace CALVINEX
{
    /// <summary>
    /// Outcome of one server request, raised through MREventSystem by the request's handler.
    /// </summary>
    public class NetEventArgs : EventArgs
    {
        /// <summary>
        /// Listeners such as MRUISearchFriend test this for NetCode.RespondSuccess and also check
        /// the payload for null before using it.
        /// </summary>
        public NetCode code;
    }

    public class CreateUserResultArg : NetEventArgs
    {
        public NetResCreateUser data;
    }

    public class GetUserDataArg : NetEventArgs
    {
        public MRUserProfile data;
    }

    public class UpdateProfileArg : NetEventArgs
    {
        public NetResUpdateUserData data;
    }

    public class FetchLeadboardInfoArg : NetEventArgs
    {
        public NetResFetchLeadboard info;
    }

    public class FetchFriendsArgs : NetEventArgs
    {
        public NetResFetchFriendsData data;
    }

    public class AddFriendResultArg : NetEventArgs
    {
        public NetResAddFriend data;
    }

    public class GetGiftDataArg : NetEventArgs
    {
        public NetResGetGift data;
    }

    public class GetBasicUserDatasArg : NetEventArgs
    {
        public NetResGetBasicUserdata data;
    }

    public class GetNotificationArg : NetEventArgs
    {
        public NetResGetNotification notice;
    }

    public class SearchFriendArg : NetEventArgs
    {
        public NetResSearchData data;
    }

    public class PurcheseResultArg : NetEventArgs
    {
        /// <summary>
        /// Carries its own success flag alongside code, together with the item id the result refers
        /// to.
        /// </summary>
        public string itemid;
        public bool success;
    }

    /// <summary>
    /// A third-party or device login: the account id and the player's shown name and picture.
    /// </summary>
    public class GetAuthorizeUserInfoArg : NetEventArgs
    {
        public string userid;
        public string nickname;
        public string profileurl;
        public int gender;
        public int platform;
    }

    public class GetAuthorizeUserIdArg : NetEventArgs
    {
        public string userid;
    }
}
