/*
 * Base for leaderboard and achievement items. It holds a fixed Id and a sync state that starts
 * NotSynchronized; subclasses write _syncState directly whenever their value changes.
 */
namespace ralnoBex.GameCenter
{
    public abstract class uxGameCenterObject
    {
        //Поля
        public readonly string  Id;
        protected SyncStates    _syncState;

        //Методы
        public uxGameCenterObject( string id )
        {
            this.Id         = id;
            this._syncState = SyncStates.NotSynchronized;
        }

        //Свойства
        public virtual SyncStates SyncState
        {
            get
            {
                return this._syncState;
            }
            // The internal protected setter lets collection code in the same assembly mark items
            // Pending.
            internal protected set
            {
                this._syncState = value;
            }
        }
    }
}
