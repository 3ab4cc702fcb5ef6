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
        public AdEventArgs(AdTypes type, bool isSucceeded) {
            Type = type;
            IsSucceeded = isSucceeded;
        }

        public AdTypes Type { get; private set; }
        public bool IsSucceeded { get; private set; }
    }

    /// <summary>Called when a shown ad closes.</summary>
    public delegate void AdEventHandler(object sender, AdEventArgs args);

    /// <summary>Common base of the network wrappers.</summary>
    public abstract class uxAdNetwork {
        protected uxAdNetwork(string name) {
            Name = name;
        }

        public string Name { get; private set; }
        public bool IsStarted { get; private set; }

        public void StartSdk() {
            IsStarted = true;
        }

        /// <summary>Every network serves every ad type once started.</summary>
        public bool Serves(AdTypes type) {
            return IsStarted;
        }
    }

    public class uxChartboost : uxAdNetwork {
        static uxChartboost _instance;
        public static uxChartboost Instance { get { return _instance ?? (_instance = new uxChartboost()); } }
        uxChartboost() : base("Chartboost") { }
    }

    public class uxVungle : uxAdNetwork {
        static uxVungle _instance;
        public static uxVungle Instance { get { return _instance ?? (_instance = new uxVungle()); } }
        uxVungle() : base("Vungle") { }
    }

    public class uxUnityAds : uxAdNetwork {
        static uxUnityAds _instance;
        public static uxUnityAds Instance { get { return _instance ?? (_instance = new uxUnityAds()); } }
        uxUnityAds() : base("UnityAds") { }
    }

    public class uxAppLovin : uxAdNetwork {
        static uxAppLovin _instance;
        public static uxAppLovin Instance { get { return _instance ?? (_instance = new uxAppLovin()); } }
        uxAppLovin() : base("AppLovin") { }
    }

    public class uxAdColony : uxAdNetwork {
        static uxAdColony _instance;
        public static uxAdColony Instance { get { return _instance ?? (_instance = new uxAdColony()); } }
        uxAdColony() : base("AdColony") { }
    }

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
            if (network == null)
                return;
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
            foreach (var entry in Cycle(type)) {
                var network = entry as uxAdNetwork;
                if (network != null && network.Serves(type))
                    return AdStates.Active;
            }
            return AdStates.Inactive;
        }

        /// <summary>Completes at once: succeeds when the type is Active, else fails.</summary>
        public void ShowAd(AdTypes type, AdEventHandler callback) {
            bool shown = GetAdState(type) == AdStates.Active;
            Debug.Log(shown ? "Ads: showed " + type : "Ads: no " + type + " ad to show");
            if (callback != null)
                callback(this, new AdEventArgs(type, shown));
        }
    }

    /// <summary>The mediator's app-config service: takes the "AdMediator" section.</summary>
    public class AdMediatorACS : AppConfiguratorService {
        public AdMediatorACS() : base("AdMediator") { }
    }
}
