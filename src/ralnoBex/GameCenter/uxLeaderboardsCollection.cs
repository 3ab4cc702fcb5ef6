/*
 * Leaderboard list that can add entries by id and collects unsynchronized scores into parallel id
 * and score arrays.
 */
using System.Collections.Generic;

namespace ralnoBex.GameCenter
{
    public class uxLeaderboardsCollection : uxGameCenterObjectsCollection<uxLeaderboard>
    {
        public uxLeaderboardsCollection()
            : base()
        { }

        public void Add( string leaderboardId )
        {
            this.Add( new uxLeaderboard( leaderboardId ) );
        }

        /// <summary>
        /// Marks each collected entry Pending, so a second call before those entries change again
        /// returns empty arrays. ids[i] belongs to scores[i]; the order follows dictionary
        /// enumeration, and the int scores are widened to long.
        /// </summary>
        internal void PrepareForUpload( out string[] ids, out long[] scores )
        {
            var l = new List<uxLeaderboard>();

            foreach ( var entry in this._collection )
            {
                if ( entry.Value.SyncState == SyncStates.NotSynchronized )
                {
                    entry.Value.SyncState = SyncStates.Pending;
                    l.Add( entry.Value );
                }
            }

            int len   = l.Count;
            ids       = new string[ len ];
            scores    = new long[ len ];

            for ( int i = 0; i < len; i++ )
            {
                ids[ i ]    = l[ i ].Id;
                scores[ i ] = l[ i ].Score;
            }
        }
    }
}
