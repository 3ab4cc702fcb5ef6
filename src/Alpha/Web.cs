/*
 * Loads text from a URL asynchronously through a hidden singleton component that exists only to
 * run coroutines, since static code cannot start them itself. An empty response body reaches the
 * callback as null.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Alpha {

public class Web : MonoBehaviour { // some Utility class
    static Web _instance;

    /// <summary>
    /// Created on first use and never set to survive scene loads here.
    /// </summary>
    static Web instance {
        get {
            if(_instance == null) {
                GameObject singletonGameObject = new GameObject("Web");
                _instance = singletonGameObject.AddComponent<Web>();
            }
            return _instance;
        }
    }

    public static void GetText(string url, Action<string> callback) {
        instance.StartCoroutine(GetHtmlStreamAsync(url, callback));
    }

    static IEnumerator GetHtmlStreamAsync(string url, Action<string> callBack) {
        var req = new WWW( url );
        yield return req;
        string s = req.text == String.Empty ? null : req.text;
        if(callBack != null)
            callBack( s );
    }
}
}
