/*
 * Id-keyed store for game-center items that also tracks its own sync state. While the manager is
 * Pending, the collection reports Pending and refuses additions. Otherwise, adding a new id marks
 * the collection NotSynchronized, and adding a repeated id throws.
 */
using System;
using System.Collections.Generic;

namespace ralnoBex.GameCenter
{
    public abstract class uxGameCenterObjectsCollection<T> where T : uxGameCenterObject
    {
        //Private field
        protected SyncStates _syncState = SyncStates.NotSynchronized;

        protected Dictionary<string, T> _collection = new Dictionary<string, T>();

        protected internal uxGameCenterObjectsCollection()
            : base()
        { }

        //Public methods
        public SyncStates SyncState
        {
            get
            {
                // The manager's Pending state overrides the stored one, so a value set here is not
                // visible until the manager leaves Pending.
                if ( uxGameCenterManager.Instance.SyncState == SyncStates.Pending )
                {
                    return SyncStates.Pending;
                }
                else
                {
                    return this._syncState;
                }
            }
            internal protected set
            {
                this._syncState = value;
            }
        }

        /// <summary>
        /// Получить информацию о трофее по его id. В случае, если трофей не был найден, вернется null
        /// </summary>
        public T Find( string id )
        {
            T item = null;
            // For an unknown id, TryGetValue leaves item at its default of null. A null id makes
            // the dictionary throw ArgumentNullException.
            this._collection.TryGetValue( id, out item );
            return item;
        }

        public void Add( T item )
        {
            if ( SyncState == SyncStates.Pending )
            {
                throw new Exception( string.Format( "Failed to add item with id '{0}' because synchronization is in progress", item.Id ) );
            }

            var element = this.Find( item.Id );
            if ( element != null )
            {
                throw new Exception( string.Format( "Item with id '{0}' is already exists", item.Id ) );
            }

            this._collection.Add( item.Id, item );
            this.SyncState = SyncStates.NotSynchronized;
        }
    }
}
