/*
 * Holds game settings in one static OptionsData object stored as JSON under a PlayerPrefs key. The
 * first read of data loads it and then runs OptionsUpdate, which saves and raises OnOptionsUpdate.
 * Each setter changes one field and runs the same save-and-notify step, so every change reaches
 * PlayerPrefs at once.
 */
using System;
using UnityEngine;

public static class Options {
    [Serializable]
    public class OptionsData {
        public bool music = true;
        public bool sound = true;
        public bool saveProgress;
        public string language;
        public bool showFPS;
        public bool showConsole;
        public bool realAd;
        public bool showGDPR;
        public bool developMode;

        /// <summary>
        /// Each newly created OptionsData records the running application version.
        /// </summary>
        public string version = Application.version;
        public bool consent_ads = true;
        public bool consent_push = true;
        public bool consent_analytic = true;
        public bool showInterstitial = true;
    }
    public static OptionsData data
    {
        get
        {
            // Lazy load on first access; every setter reads through this getter, so the first
            // setter call also performs the initial load.
            if (_data == null)
            {
                LoadData();
                OptionsUpdate();
            }
            return _data;
        }
        private set
        {
            _data = value;
        }
    }
    private static OptionsData _data;

    public static Action OnOptionsUpdate;
    public static void LoadData() {
        // Defaults are assigned first so that a missing or empty stored string leaves default
        // options in place.
        data = new OptionsData();
        var optionsJsonStr = PlayerPrefs.GetString("Options");
        if (string.IsNullOrEmpty(optionsJsonStr)) return;
        Debug.Log(optionsJsonStr);
        // Calling LoadData directly does not save or notify; only the getter's first load and the
        // setters do.
        data = JsonUtility.FromJson<OptionsData>(optionsJsonStr);
    }

    private static void SaveData() {
        var jsonData = JsonUtility.ToJson (data);
        PlayerPrefs.SetString("Options", jsonData);
    }

    public static void SetMusic(bool turn) {
        data.music = turn;
        OptionsUpdate();
    }
    public static void SetSound(bool turn) {
        data.sound = turn;
        OptionsUpdate();
    }
    public static void SetSaveProgress(bool turn) {
        data.saveProgress = turn;
        OptionsUpdate();
    }
    public static void SetShowFPS(bool turn) {
        data.showFPS = turn;
        OptionsUpdate();
    }
    public static void SetLanguage(string lang) {
        data.language = lang;
        OptionsUpdate();
    }
    internal static void SetShowConsole(bool turn) {
        data.showConsole = turn;
        OptionsUpdate();
    }
    internal static void SetRealAd(bool turn) {
        data.realAd = turn;
        OptionsUpdate();
    }
    internal static void SetShowGdpr(bool turn) {
        data.showGDPR = turn;
        OptionsUpdate();
    }
    internal static void SetConsentAds(bool turn) {
        data.consent_ads = turn;
        OptionsUpdate();
    }
    internal static void SetConsentAnalytics(bool turn) {
        data.consent_analytic = turn;
        OptionsUpdate();
    }
    internal static void SetConsentPush(bool turn) {
        data.consent_push = turn;
        OptionsUpdate();
    }
    internal static void SetDevelopMode(bool turn) {
        data.developMode = turn;
        OptionsUpdate();
    }
    internal static void SetShowInterstitial(bool turn) {
        data.showInterstitial = turn;
        OptionsUpdate();
    }
    

    private static void OptionsUpdate () {
        // Saving comes before the event, so listeners that read PlayerPrefs already see the new
        // values.
        SaveData ();
        if (OnOptionsUpdate != null)  OnOptionsUpdate();
    }
}
