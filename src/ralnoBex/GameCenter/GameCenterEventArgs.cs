/*
 * Carries a game-center result code and an optional message to GameCenterEventHandler callbacks.
 */
using System;

namespace ralnoBex.GameCenter
{
    public class GameCenterEventArgs : EventArgs
    {
        public readonly GameCenterResultCodes   ResultCode;
        public readonly string                  ResultMessage;

        public GameCenterEventArgs( GameCenterResultCodes result, string message = null )
            : base()
        {
            this.ResultCode    = result;
            this.ResultMessage = message;
        }

        public bool IsSucceeded
        {
            get
            {
                // Only Ok counts as success here, whereas IapEventArgs also accepts
                // ItemAlreadyOwned.
                return ( this.ResultCode == GameCenterResultCodes.Ok );
            }
        }

        public override string ToString()
        {
            return string.Format( "GameCenterEventArgs: ResultCode = {0}, Message = {1}", this.ResultCode.ToString(), this.ResultMessage );
        }
    }
}
