/*
 * Stands in for the ralnoBex ads SDK (ralnoBex.Ads): the ad mediator, the five ad-network
 * wrappers and the mediator's app-config service. No network shows real ads here: a started
 * network serves interstitials and rewarded videos, and showing one completes at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ralnoBex.AppConfigurator;

namespace ralnoBex.Ads {
    public enum AdTypes {
        Interstitial,
        Rewarded
    }

    public enum AdStates {
        Inactive,
        Active
    }

    public class AdEventArgs : EventArgs {
        public AdEventArgs(bool isSucceeded) {
            IsSucceeded = isSucceeded;
        }

        public bool IsSucceeded { get; private set; }
    }

    /// <summary>Called when a shown ad closes.</summary>
    public delegate void AdEventHandler(object sender, AdEventArgs args);

    /// <summary>Common base of the network wrappers: every network serves every ad type once started.</summary>
    public abstract class uxAdNetwork {
        internal bool IsStarted;

        public void StartSdk() {
            IsStarted = true;
        }
    }

    /// <summary>A network wrapper's singleton.</summary>
    public abstract class uxAdNetwork<T> : uxAdNetwork where T : uxAdNetwork<T>, new() {
        static T _instance;
        public static T Instance { get { return _instance ?? (_instance = new T()); } }
    }

    public class uxChartboost : uxAdNetwork<uxChartboost> { }
    public class uxVungle : uxAdNetwork<uxVungle> { }
    public class uxUnityAds : uxAdNetwork<uxUnityAds> { }
    public class uxAppLovin : uxAdNetwork<uxAppLovin> { }
    public class uxAdColony : uxAdNetwork<uxAdColony> { }

    /// <summary>
    /// Picks a network for each ad type from that type's cycle of networks. Clearing a cycle
    /// stops that ad type.
    /// </summary>
    public class AdMediator : MonoBehaviour {
        static AdMediator _instance;

        public static AdMediator Instance {
            get {
                if (_instance == null)
                    _instance = new GameObject("AdMediator").AddComponent<AdMediator>();
                return _instance;
            }
        }

        readonly Dictionary<AdTypes, List<object>> _cycles = new Dictionary<AdTypes, List<object>>();

        List<object> Cycle(AdTypes type) {
            List<object> cycle;
            if (!_cycles.TryGetValue(type, out cycle)) {
                cycle = new List<object>();
                _cycles[type] = cycle;
            }
            return cycle;
        }

        public void AddNetwork(uxAdNetwork network) {
            foreach (AdTypes type in Enum.GetValues(typeof(AdTypes))) {
                var cycle = Cycle(type);
                if (!cycle.Contains(network))
                    cycle.Add(network);
            }
        }

        public ICollection<object> GetEntriesCycle(AdTypes type) {
            return Cycle(type);
        }

        public AdStates GetAdState(AdTypes type) {
            foreach (uxAdNetwork network in Cycle(type))
                if (network.IsStarted)
                    return AdStates.Active;
            return AdStates.Inactive;
        }

        /// <summary>Completes at once: succeeds when the type is Active, else fails.</summary>
        public void ShowAd(AdTypes type, AdEventHandler callback) {
            bool shown = GetAdState(type) == AdStates.Active;
            Debug.Log(shown ? "Ads: showed " + type : "Ads: no " + type + " ad to show");
            if (callback != null)
                callback(this, new AdEventArgs(shown));
        }
    }

    /// <summary>The mediator's app-config service: takes the "AdMediator" section.</summary>
    public class AdMediatorACS : AppConfiguratorService {
        public AdMediatorACS() : base("AdMediator") { }
    }
}
