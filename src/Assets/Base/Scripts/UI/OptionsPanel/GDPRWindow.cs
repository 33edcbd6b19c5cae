/*
 * Drives the consent popup: switches between its main and settings views, stores each consent
 * choice in Options, and opens the privacy and terms links.
 */
using UnityEngine;
using UnityEngine.UI;

public class GDPRWindow : MonoBehaviour
{
    public GameObject mainWindow;
    public GameObject settingsWindow;
    public string privacy_url;
    public string term_url;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ShowMainWindow()
    {
        mainWindow.SetActive(true);
        settingsWindow.SetActive(false);
    }

    public void ShowSettingsWindow()
    {
        mainWindow.SetActive(false);
        settingsWindow.SetActive(true);
        // The toggles are set from the stored consent values each time the settings view opens.
        settingsWindow.transform.Find("Toggle1").GetComponent<Toggle>().isOn = Options.data.consent_ads;
        settingsWindow.transform.Find("Toggle2").GetComponent<Toggle>().isOn = Options.data.consent_analytic;
        settingsWindow.transform.Find("Toggle3").GetComponent<Toggle>().isOn = Options.data.consent_push;
    }

    public void CloseMainWindow()
    {
        // Records that the popup has been shown before hiding it and starting the main-menu music.
        Options.SetShowGdpr(true);
        gameObject.SetActive(false);
        AudioControl.GetInstance().PlayMainMenuMusic();
    }

    public void ClickAds(bool state)
    {
        Options.SetConsentAds(state);
        // Ad consent is also passed on to the IronSource agent, unlike the analytics and push
        // choices.
        IronSource.Agent.setConsent(state);
    }

    public void ClickAnalytic(bool state)
    {
        Options.SetConsentAnalytics(state);
    }

    public void ClickPush(bool state)
    {
        Options.SetConsentPush(state);
    }

    public void ClickPrivacy()
    {
        Application.OpenURL(privacy_url);
    }

    public void ClickTerms()
    {
        Application.OpenURL(term_url);
    }
}
