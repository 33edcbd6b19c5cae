/*
 * Reports online status from Application.internetReachability through a singleton that is found in
 * the scene or created on first access.
 */
using System;
using UnityEngine;

// Tells whether the device is online before a rewarded video is asked for.
public class InternetTools : MonoBehaviour {

    private static InternetTools _instance;
    public static InternetTools Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<InternetTools>();
                if (_instance == null) {
                    GameObject go = new GameObject("InternetTools");
                    _instance = go.AddComponent<InternetTools>();
                    DontDestroyOnLoad(go);
                }
            }
            return _instance;
        }
    }

    public void CheckConnection(Action<bool> callback) {
        // Only checks that a network is reachable, not that a server answers; the callback runs at
        // once, inside this call.
        bool online = Application.internetReachability != NetworkReachability.NotReachable;
        if (callback != null) callback(online);
    }
}
