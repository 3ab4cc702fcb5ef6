/*
 * Offer result codes, result and timer callbacks, and in-app offer bit flags that combine, e.g.
 * Popular | Save50 gives 6.
 */
using System;
using UnityEngine;

using Alpha;
using ralnoBex.InAppPurchases;


public enum GameOfferResultCode
{
    None,
    Accepted,
    Rejected,
    Timeout
}

public delegate void GameOfferResultDelegate( GameOffer sender, GameOfferResultCode result );

public delegate void GameOfferTimerDelegate( GameOffer sender, float time);

[Flags]
public enum InAppOfferFlags
{
    None    = 0,
    Autoload = 1 << 0,
    Popular  = 1 << 1,
    Save50   = 1 << 2
}
