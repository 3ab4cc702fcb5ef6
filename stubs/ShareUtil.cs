/*
 * Stands in for ralnoBex.Social.ShareUtil, the SDK's native share sheet. Sharing only logs.
 */
using UnityEngine;

namespace ralnoBex.Social {
    public class ShareUtil {
        static ShareUtil _instance;
        public static ShareUtil Instance { get { return _instance ?? (_instance = new ShareUtil()); } }

        ShareUtil() { }

        public void Share(string url, Texture2D image) {
            Debug.Log("ShareUtil: share " + url + (image != null ? " with a screenshot" : ""));
        }
    }
}
