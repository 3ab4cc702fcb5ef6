/*
 * The SDK's settings that the game reads: store product ids, the leaderboard id, the web links
 * and the in-app purchase settings. The values are this class's own; CheatMode is always off.
 * uxAssemblyExtension is the base of each SDK part's settings (its Enabled switch).
 */
using System;
using ralnoBex.InAppPurchases;

namespace ralnoBex.Assemblies
{
    [Serializable]
    public class uxAssemblyExtension
    {
        public bool Enabled { get; set; }
    }
}

public class uxAssembly
{
    static uxAssembly _instance;

    public static uxAssembly Instance
    {
        get
        {
            if ( _instance == null )
            {
                _instance = new uxAssembly();
            }
            return _instance;
        }
    }

    readonly uxInAppPurchasesSettings _inAppPurchases = new uxInAppPurchasesSettings { Enabled = true };

    uxAssembly()
    { }

    #region Store product ids
    public string IapPiggy { get { return "piggy_bank"; } }

    public string IapPiggySale { get { return "piggy_bank_sale"; } }

    public string IapBoostersBundle { get { return "boosters_bundle"; } }

    public string IapBoostersBundleSale { get { return "boosters_bundle_sale"; } }
    #endregion

    /// <summary>
    /// Leaderboard of the best level reached.
    /// </summary>
    public string LbLevel { get { return "best_level"; } }

    public string IxlariaFbUrl { get { return "https://example.com/facebook-page"; } }

    public string GetRateAndReviewUrl()
    {
        return "https://example.com/rate-and-review";
    }

    public uxInAppPurchasesSettings InAppPurchases { get { return _inAppPurchases; } }

    /// <summary>
    /// Makes every offer free when on. Always off: there is no way to turn it on.
    /// </summary>
    public bool CheatMode { get { return false; } }
}
