using NiceJson;

namespace ralnoBex.GameCenter
{
    public abstract class uxGameCenterManager : uxUnityBridgeBehaviourSingleton<uxGameCenterManager>
    {
        private const string bridgeName = "uxGameCenterManager";

        //Поля
        private SyncStates _syncState = SyncStates.NotSynchronized;


        #region Coupling
        protected uxGameCenterManager()
            : base()
        { }

        public static uxGameCenterManager Instance
        {
            get
            {
#if   UNITY_ANDROID
                uxGameCenterManager instance = uxGameCenterManager.GetInstance<uxGameCenterManager_NA>( bridgeName );
#elif UNITY_EDITOR || ( UNITY_IOS && !UNITY_ANDROID )
                uxGameCenterManager instance = uxGameCenterManager.GetInstance<uxGameCenterManager_NA>( bridgeName );
#else
#warning uxGameCenterManager: Unsupported platform ( not android. not iOS ). Using dummy instance.
                uxGameCenterManager instance = uxGameCenterManager.GetInstance<uxGameCenterManager_NA>( bridgeName );
#endif
                return instance;
            }
        }
        #endregion

        #region Public methods
        public abstract uxGameCenterManager StartSdk();

        public abstract void Authenticate();

        public abstract bool IsAuthenticated();

        public abstract void SubmitScores();

        public abstract void ShowLeaderboards();
        #endregion

        #region Public fields
        public readonly uxLeaderboardsCollection Leaderboards = new uxLeaderboardsCollection();
        public readonly uxAchievementsCollection Achievements = new uxAchievementsCollection();

        public SyncStates SyncState
        {
            get
            {
                return _syncState;
            }
            protected set
            {
                _syncState = value;
            }
        } 
        #endregion
    }
}
