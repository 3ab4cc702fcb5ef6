/*
 * Game-center callback, result codes, and the three sync states that items and collections move
 * through.
 */
using System;

namespace ralnoBex.GameCenter
{
    public delegate void GameCenterEventHandler( object sender, GameCenterEventArgs args );

    public enum GameCenterResultCodes
    {
        None,
        Ok,
        Failed,
        UnknownException,
        NotAvailableException,
        NotAuthenticatedException,
        NotSupportedException,
        InvalidStateException,
    }

    /// <summary>
    /// Value changes set NotSynchronized, and PrepareForUpload sets Pending.
    /// </summary>
    public enum SyncStates
    {
        NotSynchronized,
        Pending,
        Synchronized
    }    
}
