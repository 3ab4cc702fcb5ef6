/*
 * Achievement whose progress only moves forward within 0 to 1. Each accepted write marks the
 * achievement and the manager's achievement list as unsynchronized.
 */
using System;

namespace ralnoBex.GameCenter
{
    public class uxAchievement : uxGameCenterObject
    {
        private float _progress;

        public uxAchievement( string id )
            : base( id )
        { }

        public float Progress
        {
            get
            {
                return this._progress;
            }
            set
            {
                // The value is clamped first, so 1.5 is stored as 1.0. A value below the current
                // one is then ignored, e.g. 0.4 after 0.7, while an equal value is still marked
                // unsynchronized.
                if ( value > 1.0f )
                {
                    value = 1.0f;
                }
                else if ( value < 0.0f )
                {
                    value = 0.0f;
                }

                if ( this._progress > value ) { return; }

                this._progress = value;

                this._syncState = SyncStates.NotSynchronized;
                uxGameCenterManager.Instance.Achievements.SyncState = SyncStates.NotSynchronized;
            }
        }
    }
}
