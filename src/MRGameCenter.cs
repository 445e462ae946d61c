/*
 * Wraps Unity's Social API for sign-in, leaderboards, score and achievement reporting, and user
 * lookups, passing results through the class's own delegate types. Leaderboard IDs are built from
 * a level string and a mode's enum name, and each leaderboard query signs in first. The paging
 * methods move the range of an existing ILeaderboard and reload it in place. Update polls the
 * local user's sign-in state every frame and raises the authenticated handler when it changes, and
 * Start registers a handler that refreshes friends and achievements after sign-in.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Range = UnityEngine.SocialPlatforms.Range;

public class MRGameCenter : Singleton<MRGameCenter> {
    #region Authentication
    /// <summary>
    /// Last sign-in state seen by Update; it starts false, so a user already signed in at the first
    /// frame raises the handler once.
    /// </summary>
    private bool cachedAuthenticated;

    public delegate void OnAuthenticated( bool isAuthenticated );
    /// <summary>
    /// Backing delegate for AuthenticatedEvent; Update invokes it directly and Start adds one
    /// handler to it.
    /// </summary>
    private OnAuthenticated authenticatedHandler;

    public event OnAuthenticated AuthenticatedEvent {
        add { this.authenticatedHandler += value; }
        remove { this.authenticatedHandler -= value; }
    }

    public bool IsAuthenticated { get { return Social.localUser.authenticated; } }

    public enum UserType {
        Underage = 0,
        Normal = 1
    }

    /// <summary>
    /// Derived from the platform's underage flag on every read, not cached.
    /// </summary>
    public UserType userType { get { return (Social.localUser.underage) ? UserType.Underage : UserType.Normal; } }


    /// <summary>
    /// Each call hands the callback to the platform's sign-in; GetLeaderboard and ReportScore call
    /// it before every request.
    /// </summary>
    public void Authenticate( Action<bool> callback ) {
        Social.localUser.Authenticate( callback );
    }
    
    #endregion

    #region Friends and Leaderboard UI

    public IUserProfile[] friends { get { return Social.localUser.friends; } }

    public delegate void OnFriendsRefreshed( IUserProfile[] friends );
    public void RefreshFriends( OnFriendsRefreshed callback ) {
    }
    #endregion

    #region Leaderboard and Reporting Score

    public delegate void OnLeaderboardLoaded( ILeaderboard leaderboard );

    public void GetLeaderboard(string level, MRMode gameMode, TimeScope timeScope, UserScope userScope, OnLeaderboardLoaded callback ) {
        // The ID is the level, an underscore, then the mode's enum name, so level "2" with a mode
        // named X gives "2_X"; ReportScore builds the same format.
        var id = level + "_" + gameMode.ToString();

        GetLeaderboard( id, timeScope, userScope, callback );
    }

    /// <summary>
    /// Signs in, builds a leaderboard for the given scopes and loads scores with the platform's
    /// default range. The callback receives the loaded leaderboard only if loading succeeds; a
    /// failed load is just logged and the callback is not called. A failed sign-in gives the
    /// callback null.
    /// </summary>
    public void GetLeaderboard( string id, TimeScope timeScope, UserScope userScope, OnLeaderboardLoaded callback ) {
        Authenticate(( success ) => {
            if( success ) {
                // Create leaderboard
                var leaderboard = Social.CreateLeaderboard();
                leaderboard.id = id;
                leaderboard.timeScope = timeScope;
                leaderboard.userScope = userScope;

                // Load scores
                leaderboard.LoadScores(( result ) => {
                    if( result ) {
                        if( callback != null ) {

                            callback( leaderboard );    
                        }
                    }
                    else {
                        Debug.LogError( "get leadboard error !" );
                    }
                } );


            }
            else {
                if( callback != null ) {
                    callback( null );
                }
            }
        } );
    }
    
    /// <summary>
    /// This and the five wrappers below differ only in time scope (all time, week, today) and user
    /// scope (global or friends only).
    /// </summary>
    public void GetGlobalLeaderboard(string level, MRMode gameMode, OnLeaderboardLoaded callback ) {
       

        GetLeaderboard( level, gameMode, TimeScope.AllTime, UserScope.Global, callback );
    }

    public void GetGlobalWeeklyLeaderboard(string level, MRMode gameMode, OnLeaderboardLoaded callback ) {
      

        GetLeaderboard( level, gameMode, TimeScope.Week, UserScope.Global, callback );
    }

    public void GetGlobalDailyLeaderboard(string level, MRMode gameMode, OnLeaderboardLoaded callback ) {
        GetLeaderboard( level, gameMode, TimeScope.Today, UserScope.Global, callback );
    }

    public void GetFriendsLeaderboard(string level, MRMode gameMode, OnLeaderboardLoaded callback ) {
      

        GetLeaderboard( level, gameMode, TimeScope.AllTime, UserScope.FriendsOnly, callback );
    }

    public void GetFriendsWeeklyLeaderboard(string level, MRMode gameMode, OnLeaderboardLoaded callback ) {
      

        GetLeaderboard( level, gameMode, TimeScope.Week, UserScope.FriendsOnly, callback );
    }

    public void GetFriendsDailyLeaderboard(string level, MRMode gameMode, OnLeaderboardLoaded callback ) {
      

        GetLeaderboard( level, gameMode, TimeScope.Today, UserScope.FriendsOnly, callback );
    }

    // Gets the next page while maintaing the existing leaderboard data
    public void GetLeaderboardNextPage( ILeaderboard leaderboard, OnLeaderboardLoaded callback ) {
        // At the end of the leaderboard, hand it back without querying
        if( leaderboard.range.from + leaderboard.range.count > leaderboard.maxRange && callback != null ) {
            // Example: from 91, count 10 and maxRange 95 give 101 > 95, so the unchanged
            // leaderboard is returned; from 81 the next range would start at 91.
            callback( leaderboard );
            return;
        }

        // Next range
        leaderboard.range = new Range( leaderboard.range.from + leaderboard.range.count, leaderboard.range.count );

        // Get next page
        leaderboard.LoadScores(( result ) => {
            // The callback gets the same leaderboard object whether or not the load succeeded,
            // with its range already moved.
            if( callback != null ) {

                callback( leaderboard );    
            }
        } );
    }

    // Gets the previous page while maintaing the existing leaderboard data
    public void GetLeaderboardPreviousPage( ILeaderboard leaderboard, OnLeaderboardLoaded callback ) {
        // Previous range
        if( leaderboard.range.from <= leaderboard.range.count ) {
            // Ranks start at 1, so with count 10 a page starting at 5 clamps to 1, while one
            // starting at 21 goes back to 11.
            leaderboard.range = new Range( 1, leaderboard.range.count );
        }
        else {
            leaderboard.range = new Range( leaderboard.range.from - leaderboard.range.count, leaderboard.range.count );
        }

        // Get new data
        leaderboard.LoadScores(( result ) => {
            if( callback != null ) {
                callback( leaderboard );
            }
        } );
    }

    // Gets the first page of the leaderboard while maintaing the existing leaderboard data
    public void GetLeaderboardFirstPage( ILeaderboard leaderboard, OnLeaderboardLoaded callback ) {
        // Keeps the page size and restarts at rank 1.
        leaderboard.range = new Range( 1, leaderboard.range.count );
        leaderboard.LoadScores(( result ) => {
            if( callback != null ) {
                callback( leaderboard );
            }
        } );
    }

    // Gets the last page of the leaderboard while maintaining the existing leaderboard data
    public void GetLeaderboardLastPage( ILeaderboard leaderboard, OnLeaderboardLoaded callback ) {
        // The last page starts at maxRange - count + 1, but never below 1. With maxRange 95 and count 10, it starts at
        // 86.
        leaderboard.range = new Range( Math.Max( 1, (int)leaderboard.maxRange - leaderboard.range.count + 1 ), leaderboard.range.count );
        // The new start depends on maxRange from an earlier load; the callback fires even if this
        // load fails.
        leaderboard.LoadScores(( result ) => {
            if( callback != null ) {
                callback( leaderboard );
            }
        } );
    }

    // Refreshes the leaderboard while maintaing range and team settings
    public void RefreshLeaderboard( ILeaderboard leaderboard, OnLeaderboardLoaded callback ) {
        // Reloads with the leaderboard's current range and scopes unchanged.
        leaderboard.LoadScores(( result ) => {
            if( callback != null ) {
                callback( leaderboard );
            }
        } );
    }

    public delegate void OnLeaderboardScoreReported( bool wasSuccessful );
    
    /// <summary>
    /// Reports to the same "level_mode" ID that GetLeaderboard reads; the callback, when given,
    /// receives the platform's success flag.
    /// </summary>
    public void ReportScore(string level, MRMode gameMode, long score, OnLeaderboardScoreReported callback = null ) {
        Authenticate(( success ) => {
            success = true;
            if( success ) {
               
                var leaderboardID = level + "_" + gameMode.ToString();

                Debug.LogFormat( "Reporting {0} to leaderboard with ID {1}", score, leaderboardID );

                Social.ReportScore( score, leaderboardID, ( result ) => {
                    Debug.LogFormat( "Report result: {0}", result );
                    if( callback != null ) {
                        callback( result );
                    }
                } );
            }
            else {
                Debug.LogFormat( "Report failed" );
                if( callback != null ) {
                    callback( false );
                }
            }
        } );
    }

    public void ShowLeaderboardUI() {
        Social.ShowLeaderboardUI();
    }
    #endregion

    #region User Loading

    /// <summary>
    /// Passes straight through to the platform; the callback gets the profiles it returns.
    /// </summary>
    public void LoadUsers( string[] userIds, Action<IUserProfile[]> callback ) {
        Social.LoadUsers( userIds, callback );
    }
    #endregion

    #region Achievements

    public void RefreshAchievements( Action<IAchievement[]> callback ) {
        Debug.Log( "Refreshing Achievements..." );
        // Each achievement is logged before the whole array is passed on; the callback may be
        // null, as it is when Start's handler calls this.
        Social.LoadAchievements(( achievements ) => {
            Debug.LogFormat( "Got {0} achievements:", achievements.Length );
            foreach( var achievement in achievements ) {
                Debug.LogFormat( "{0}: {1}% completed / Completed: {2} / Last Reported: {3}", achievement.id, achievement.percentCompleted, achievement.completed, achievement.lastReportedDate.ToString() );
            }

            if( callback != null ) {
                callback( achievements );
            }
        } );
    }

    public void UpdateAchievement( string achievementId, double percentCompleted, Action<bool> callback ) {
        // A fresh achievement object is built on each call, and only id and percentCompleted are
        // set before reporting.
        var progress = Social.CreateAchievement();
        progress.id = achievementId;
        progress.percentCompleted = percentCompleted;

        Debug.LogFormat( "Updating Achievement {0}...", achievementId );
        progress.ReportProgress(( result ) => {
            Debug.LogFormat( "Achievement Update Result; {0}", result );
            if( callback != null ) {
                callback( result );
            }
        } );
    }

    public void UpdateAchievement( string achievementId, bool completed, Action<bool> callback ) {
        var progress = Social.CreateAchievement();
        progress.id = achievementId;
        // Completed maps to 100 percent and not completed to 0.
        if( completed ) {
            progress.percentCompleted = 100.0;
        }
        else {
            progress.percentCompleted = 0.0;
        }
        

        Debug.LogFormat( "Updating Achievement {0}...", achievementId );
        progress.ReportProgress(( result ) => {
            Debug.LogFormat( "Achievement Update Result; {0}", result );
            if( callback != null ) {
                callback( result );
            }
        } );
    }
    #endregion

    #region Rate App
    public void OpenRateApp() {
        Debug.LogError( "Need Android App ID" );
    }
    #endregion

    #region Life Cycle
    void Start() {
        // Runs after every sign-in state change that Update raises; it refreshes only when signed
        // in and passes null callbacks.
        this.authenticatedHandler += ( success ) => {
            if( IsAuthenticated ) {
                RefreshFriends( null );
                RefreshAchievements( null );
            }
        };
    }

    void Update() {
        // Comparing against the cached value makes the handler fire once per change rather than
        // every frame.
        if( cachedAuthenticated != Social.localUser.authenticated ) {
            cachedAuthenticated = Social.localUser.authenticated;
            this.authenticatedHandler( IsAuthenticated );
        }
    }
    #endregion
}
