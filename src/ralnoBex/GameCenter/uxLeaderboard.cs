/*
 * Leaderboard entry that keeps the best score it has seen; lower scores are ignored.
 */
namespace ralnoBex.GameCenter
{
    public class uxLeaderboard : uxGameCenterObject
    {
        private int _score;

        public uxLeaderboard( string id )
            : base( id )
        { }

        public int Score
        {
            get
            {
                return this._score;
            }
            set
            {
                // Because _score starts at 0, negative scores are never stored. An equal score
                // still marks the entry unsynchronized.
                if ( _score > value ) { return; }

                this._score = value;
                this._syncState = SyncStates.NotSynchronized;
                uxGameCenterManager.Instance.Leaderboards.SyncState = SyncStates.NotSynchronized;
            }
        }
    }
}
