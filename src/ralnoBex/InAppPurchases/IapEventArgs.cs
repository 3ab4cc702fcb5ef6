/*
 * Result passed to store callbacks: a fixed code and message, plus a Products array that backends
 * fill in after construction.
 */
using System;

namespace ralnoBex.InAppPurchases
{
    public class IapEventArgs : EventArgs
    {
        public readonly IapResultCodes  ResultCode;
        public readonly string          ResultMessage;

        public uxIapProduct[]           Products;

        public IapEventArgs( IapResultCodes result, string message = null )
            : base()
        {
            this.ResultCode    = result;
            this.ResultMessage = message;
        }

        public bool IsSucceeded
        {
            get
            {
                // ItemAlreadyOwned also counts as success, so IsSucceeded is true for an item that
                // was already bought.
                return (   ( this.ResultCode == IapResultCodes.Ok ) || ( this.ResultCode == IapResultCodes.ItemAlreadyOwned ) );
            }
        }

        /// <summary>
        /// Linear search that returns the first product with the given id, or null when Products is
        /// null or nothing matches.
        /// </summary>
        public uxIapProduct FindProduct( string id )
        {
            if ( Products == null ) { return null; }

            for ( int i = 0; i < Products.Length; i++ )
            {
                if ( Products[ i ].Id == id ) { return Products[ i ]; }
            }
            return null;
        }

        public override string ToString()
        {
            return string.Format( "IapEventArgs: ResultCode = {0}, Message = {1}", this.ResultCode.ToString(), this.ResultMessage );
        }
    }
}
