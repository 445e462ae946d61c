/*
 * Keeps one user profile for the running game, plus the gameplay object for level scenes. Init
 * must run before Update, since Update forwards every frame to the profile and the profile field
 * is null until Init. On scene load, indices from Global.LevelSceneStart upward build a gameplay
 * from the selected level and parent it under this object; lower indices destroy it.
 */
using System.Xml.Serialization;

using CALVINEX;

using UnityEngine;

public class MRData : Singleton<MRData>

{

    private MRUserProfile _userProfile;

    public MRUserProfile UserProfile { get { return _userProfile; } }



    public GameObject gamePlay = null;



    public void Init()

    {

        _userProfile = new MRUserProfile();
        _userProfile.Init();
    }



    void OnLevelWasLoaded(int level)

    {

        if (level >= Global.LevelSceneStart)

        {

            // Needs Global.selectedLevel set before a level scene loads. The built object is
            // stored both here and in Global.GamePlay.
            gamePlay = Global.GamePlay = MRHelper.buildGamePlay(Global.selectedLevel.Gameplay);

            gamePlay.transform.parent = transform;

        }

        else

        {

            Destroy(gamePlay);

        }

    }

    /// <summary>
    /// Copies only the friend, gift, daily-event, request and date parts of the given profile into
    /// the current one, then sends the whole merged profile as JSON. A null argument does nothing.
    /// </summary>
    public void UseLocalUserProfile(MRUserProfile netProfile)

    {

        if (netProfile != null)
        {
            Singleton<MRData>.Instance.UserProfile.FriendList = netProfile.FriendList;
            Singleton<MRData>.Instance.UserProfile.FriendGifts = netProfile.FriendGifts;
            Singleton<MRData>.Instance.UserProfile.DailyEventProfile = netProfile.DailyEventProfile;
            Singleton<MRData>.Instance.UserProfile.SendFriendsGifts = netProfile.SendFriendsGifts;
            Singleton<MRData>.Instance.UserProfile.FriendsRequest = netProfile.FriendsRequest;
            Singleton<MRData>.Instance.UserProfile.Date = netProfile.Date;
            Singleton<CALVINEX.NetRequestManager>.Instance.UpdateUserData(JsonUtility.ToJson(Singleton<MRData>.Instance.UserProfile));
        }
    }


    /// <summary>
    /// Replaces the profile object outright, unlike the partial merge above.
    /// </summary>
    public void UseNetUserProfile(MRUserProfile netProfile)

    {

        _userProfile = netProfile;
    }

    /// <summary>
    /// Sets the id first, so the reload from storage runs with the new id.
    /// </summary>
    public void ChangeLocalUserProfile(int id)
    {
        _userProfile.MrID = id;
        _userProfile.loadFromStorage();
    }
    void Update()
    {
        _userProfile.Update();
    }




    public class LocalFatigueData

    {

        public long recoverTime;



        public int currentFatigue;

    }

}
