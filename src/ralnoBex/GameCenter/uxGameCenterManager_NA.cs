/*
 * Do-nothing game-center backend. It creates no native object, authentication and score submission
 * do nothing, and IsAuthenticated always reports false.
 */
namespace ralnoBex.GameCenter
{
    public class uxGameCenterManager_NA : uxGameCenterManager
    {
        #region uxUnityBridge implementation
        protected override void CreateNativeInstance()
        {
        }

        protected override void DestroyNativeInstance()
        {
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns itself so a call can be chained, e.g. Instance.StartSdk().Authenticate().
        /// </summary>
        public override uxGameCenterManager StartSdk()
        {
            return this;
        }

        public override void Authenticate()
        {
        }

        public override bool IsAuthenticated()
        {
            return false;
        }


        public override void ShowLeaderboards()
        {
        }

        public override void SubmitScores()
        {
        }
        #endregion
    }
}
