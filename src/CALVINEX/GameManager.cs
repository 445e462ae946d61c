using UnityEngine;

namespace CALVINEX
{
    /// <summary>
    /// The boot object of the "MainRouter" scene (with MRData on the same object and a router
    /// beside it, as MRTrigger2.PlayGame builds them). Start runs the start-up inits in the order
    /// their dependencies need, then hands over to the router; afterwards it keeps the session
    /// state the screens read (login, current stage, social data, sound switches).
    /// </summary>
    public class GameManager : Singleton<GameManager>
    {
        public MRRouter router;

        /// <summary>
        /// Shown in the settings and in analytics; the only version the code names (MRAnalytics).
        /// </summary>
        public string Version = "0.9";

        public bool IsLogin;

        public bool IsDownLoadBaseResources;

        public SocialManager SocialManager = new SocialManager();

        public cn.sharesdk.unity3d.ShareSDK ShareSDK;

        /// <summary>
        /// Follows the loaded scene (OnLevelWasLoaded); InGame for every track scene.
        /// </summary>
        public GameStage CurrentStage { get; private set; }

        public bool MusicOn
        {
            get { return MRAudioManager.Instance.MusicOn; }
            set { MRAudioManager.Instance.MusicOn = value; }
        }

        public bool SoundOn
        {
            get { return MRAudioManager.Instance.SoundOn; }
            set { MRAudioManager.Instance.SoundOn = value; }
        }

        private bool _booted;

        public override void Awake()
        {
            base.Awake();
            ShareSDK = gameObject.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
        }

        /// <summary>
        /// Order: the asset catalogue first (every Load goes through it), then the tables (read by
        /// the profile and the products), the profile (its purchase actions and PlayerPrefs), the
        /// network layer, then the store (products table), analytics channel and platform SDKs.
        /// All are synchronous, so MRData.Update finds the profile on the first frame.
        /// </summary>
        void Start()
        {
            Singleton<MRAssetManager>.Instance.Init();
            Debug.Log("GameManager: asset catalogue ready, " + Singleton<MRAssetManager>.Instance.GameAssetInfo.Count + " entries");
            Singleton<ConfigManager>.Instance.Init();
            Debug.Log("GameManager: tables loaded, " + Singleton<ConfigManager>.Instance.FileNames.Count + " tables");
            Singleton<MRData>.Instance.Init();
            Debug.Log("GameManager: profile loaded, MrID " + Singleton<MRData>.Instance.UserProfile.MrID);
            Singleton<NetworkManager>.Instance.Init();
            Singleton<NetRequestManager>.Instance.Init();
            Debug.Log("GameManager: network ready");
            Singleton<PurchaserManager>.Instance.Init();
            Singleton<MRAnalytics>.Instance.InitChannel(Global.platform);
            Singleton<MRUC>.Instance.Init();
            Singleton<MRAndroidUtility>.Instance.Init();
            _booted = true;
            StartRouter();
        }

        private void StartRouter()
        {
            Debug.Log("GameManager: router started");
            router.StartRouter();
        }

        void OnLevelWasLoaded(int level)
        {
            switch (Application.loadedLevelName)
            {
                case "intro": CurrentStage = GameStage.Intro; break;
                case "Loading": case "LoadingScene": CurrentStage = GameStage.Loading; break;
                case "LoadingMachine": CurrentStage = GameStage.LoadMachine; break;
                case "TitleScreen_00": CurrentStage = GameStage.TitleScreen; break;
                case "MonsterSelection2": CurrentStage = GameStage.MonsterSelectMenu; break;
                default: CurrentStage = level >= Global.LevelSceneStart ? GameStage.InGame : GameStage.StartMenu; break;
            }
            // Reloading "MainRouter" (intro replay from the settings) brings a new router; the
            // scene's own GameManager copy destroys itself, so this one routes again.
            if (_booted && Application.loadedLevelName == "MainRouter")
            {
                router = FindObjectOfType<MRRouter>();
                StartRouter();
            }
        }

        public void Logout()
        {
            IsLogin = false;
            SocialManager = new SocialManager();
            Debug.Log("GameManager: logged out");
        }
    }
}
