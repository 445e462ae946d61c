/*
 * Routes each server or login result from the code that received it to the screens that
 * subscribed. A caller invokes the matching Fire method, which hands that event's current delegate
 * to the shared Fire helper. Every listener then runs synchronously, in subscription order, on the
 * caller's thread, before the Fire method returns. The hub keeps no other state. Listeners must
 * subscribe before the reply arrives and unsubscribe themselves, as MRUISearchFriend does in
 * MRStart and OnDestroy, because the event holds a reference to each subscriber.
 */
using System;

namespace CALVINEX
{
    /// <summary>
    /// Hub between the network handlers and the screens: one event per server reply (and per
    /// login result), raised by its Fire method with the handler as sender.
    /// </summary>
    public class MREventSystem : Singleton<MREventSystem>
    {
        /// <summary>
        /// These are field-like events, so code outside this class can only add or remove handlers.
        /// Raising one always goes through the Fire methods below.
        /// </summary>
        public event EventHandler<CreateUserResultArg> CreateUserHandler;
        public event EventHandler<GetUserDataArg> GetUserDataHandler;
        public event EventHandler<UpdateProfileArg> UpdateProfileHandler;
        /// <summary>
        /// Events typed with plain NetEventArgs carry only the result code and no reply data.
        /// </summary>
        public event EventHandler<NetEventArgs> UpdateScoreInfoHandler;
        public event EventHandler<FetchLeadboardInfoArg> FetchLeadboardInfoHandler;
        public event EventHandler<FetchFriendsArgs> FetchFriendsDataHandler;
        public event EventHandler<NetEventArgs> SendGiftInfoHandler;
        public event EventHandler<GetGiftDataArg> ReceieveGiftInfoHandler;
        public event EventHandler<NetEventArgs> ResetGiftInfoHandler;
        public event EventHandler<GetBasicUserDatasArg> GetBasicUserDatasInfoHandler;
        public event EventHandler<AddFriendResultArg> AddFriendDataHandler;
        public event EventHandler<NetEventArgs> RemoveFriendInfoHandler;
        public event EventHandler<NetEventArgs> SendFriendReqInfoHandler;
        public event EventHandler<NetEventArgs> RemoveFriendRequestHandler;
        public event EventHandler<SearchFriendArg> SearchFriendInfoHandler;
        public event EventHandler<GetNotificationArg> GetNotificationInfoHandler;
        public event EventHandler<PurcheseResultArg> PurcheseVerfiedHandler;
        public event EventHandler<GetAuthorizeUserInfoArg> GetAuthorizeUserInfoHandler;
        public event EventHandler<GetAuthorizeUserIdArg> GetAuthorizeUserIdHandler;

        /// <summary>
        /// Each Fire method only picks its event and passes the sender through unchanged, so
        /// listeners see whoever called it.
        /// </summary>
        public void FireCreateUserResultEvent(object sender, CreateUserResultArg arg) { Fire(CreateUserHandler, sender, arg); }
        public void FireGetUserDataEvent(object sender, GetUserDataArg arg) { Fire(GetUserDataHandler, sender, arg); }
        public void FireUpdateProfileEvent(object sender, UpdateProfileArg arg) { Fire(UpdateProfileHandler, sender, arg); }
        public void FireUpdateScoreInfoEvent(object sender, NetEventArgs arg) { Fire(UpdateScoreInfoHandler, sender, arg); }
        public void FireFetchLeadboardEvent(object sender, FetchLeadboardInfoArg arg) { Fire(FetchLeadboardInfoHandler, sender, arg); }
        public void FireFetchFriendsDataEvent(object sender, FetchFriendsArgs arg) { Fire(FetchFriendsDataHandler, sender, arg); }
        public void FireSendGiftInfoEvent(object sender, NetEventArgs arg) { Fire(SendGiftInfoHandler, sender, arg); }
        public void FireReceieveGiftInfoEvent(object sender, GetGiftDataArg arg) { Fire(ReceieveGiftInfoHandler, sender, arg); }
        public void FireResetGiftInfoEvent(object sender, NetEventArgs arg) { Fire(ResetGiftInfoHandler, sender, arg); }
        public void FireGetBasicUserDatasInfoEvent(object sender, GetBasicUserDatasArg arg) { Fire(GetBasicUserDatasInfoHandler, sender, arg); }
        public void FireAddFriendDataEvent(object sender, AddFriendResultArg arg) { Fire(AddFriendDataHandler, sender, arg); }
        public void FireRemoveFriendInfoEvent(object sender, NetEventArgs arg) { Fire(RemoveFriendInfoHandler, sender, arg); }
        public void FireSendFriendReqInfoEvent(object sender, NetEventArgs arg) { Fire(SendFriendReqInfoHandler, sender, arg); }
        public void FireRemoveFriendRequestEvent(object sender, NetEventArgs arg) { Fire(RemoveFriendRequestHandler, sender, arg); }
        public void FireSearchFriendInfoEvent(object sender, SearchFriendArg arg) { Fire(SearchFriendInfoHandler, sender, arg); }
        public void FireGetNotificationEvent(object sender, GetNotificationArg arg) { Fire(GetNotificationInfoHandler, sender, arg); }
        public void FirePurcheseVerfiedEvent(object sender, PurcheseResultArg arg) { Fire(PurcheseVerfiedHandler, sender, arg); }
        public void FireGetAuthorizeUserInfoEvent(object sender, GetAuthorizeUserInfoArg arg) { Fire(GetAuthorizeUserInfoHandler, sender, arg); }

        /// <summary>
        /// Raises the event when anyone listens; a listener's exception reaches the firing handler.
        /// </summary>
        private static void Fire<T>(EventHandler<T> handler, object sender, T arg) where T : EventArgs
        {
            // The delegate is null when nobody is subscribed. It arrives as an argument captured
            // at call time, so a listener unsubscribing during this call does not change who is
            // invoked now.
            if (handler != null)
            {
                // Invokes every subscriber in subscription order. If one throws, the later
                // subscribers are skipped and the exception propagates to the caller.
                handler(sender, arg);
            }
        }
    }
}
