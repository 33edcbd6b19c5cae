/*
 * Drives the settings panel, GDPR window, info popup, language flags, sound buttons, modal windows
 * and small UI components by building their objects with the Scene helpers, stepping frames and
 * asserting on positions, active flags, saved options and the current room. Objects are assembled
 * with Make and Add, so serialized fields are already set before a component's own start-up runs.
 * Timed checks call Seconds, which rounds up to whole 60 Hz frames, so Seconds(0.5f) runs 30
 * frames. The waits are lower bounds chosen to let a tween finish, not its exact length.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PopupTests : Scene
{
    /// <summary>
    /// Room UI of the current room. The tests compare it with RoomManager.RoomUI values to see
    /// which room a panel or window has registered.
    /// </summary>
    static RoomManager.RoomUI Room => RoomManager.Instance.CurrentRoom.roomUI;

    /// <summary>
    /// Builds an OptionsPanel with the children its fields expect: a Grid holding pages, a Block
    /// object and an Overlay with a CanvasGroup. The sizeDelta of 720 wide is the distance a page
    /// slides in the test below.
    /// </summary>
    static OptionsPanel Panel()
    {
        var go = Make("OptionsPanel");
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(720, 1280);
        var grid = Make("Grid", go.transform);
        // The tests find pages by the path Grid/PageN, so these names must stay as they are.
        for (int i = 0; i < 5; i++) Make("Page" + i, grid.transform, typeof(RectTransform));
        return Add<OptionsPanel>(go, ("grid", grid.transform), ("blockPanel", Make("Block", go.transform)),
            ("overlay", Make("Overlay", go.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>()));
    }

    [Fact]
    public void Settings_pages_slide_in_and_out_with_the_room_history()
    {
        var panel = Panel();
        Transform page0 = panel.transform.Find("Grid/Page0"), page2 = panel.transform.Find("Grid/Page2");
        // Showing the panel should put page 0 at y 0, turn the block object off once the animation
        // ends, and make the settings root the current room.
        panel.Show();
        Seconds(0.8f);
        Assert.Equal(0f, page0.localPosition.y, 1);
        Assert.False(panel.transform.Find("Block").gameObject.activeSelf);
        Assert.Equal(RoomManager.RoomUI.settingsRoot, Room);
        // Opening page 2 slides page 0 out by the panel width to -720 and brings page 2 in to x 0.
        // The room becomes the game-progress settings entry, so the room history follows the page.
        panel.OpenPage(2);
        Seconds(0.8f);
        Assert.Equal(-720f, page0.localPosition.x, 1);
        Assert.Equal(0f, page2.localPosition.x, 1);
        Assert.Equal(RoomManager.RoomUI.settingsGameProgress, Room);
        // Closing the page reverses the slide. Page 2 goes out to +720 and the room returns to the
        // settings root.
        panel.ClosePage();
        Seconds(0.8f);
        Assert.Equal(720f, page2.localPosition.x, 1);
        Assert.Equal(RoomManager.RoomUI.settingsRoot, Room);
        // Hiding ends with the panel inactive and its overlay alpha at 0.
        panel.Hide();
        Seconds(0.8f);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(0f, panel.transform.Find("Overlay").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void Reset_progress_after_its_confirmation_wipes_the_saves_and_goes_to_the_main_menu()
    {
        // A scene other than MainMenu is loaded so that the later switch to MainMenu can be
        // observed.
        SceneManager.LoadScene("LevelsMap");
        Options.SetMusic(false);
        PlayerPrefs.SetString("coins", "5");
        // ResetProgress only opens a confirmation window. The saved coins must still exist after
        // 0.4 s, which the next assert checks.
        Panel().ResetProgress();
        Seconds(0.4f);
        Assert.True(PlayerPrefs.HasKey("coins"));
        // Confirming deletes the saved keys at once and resets the options, so music is back on
        // after it was turned off above. MainMenu loads only after a delay, hence the 1.2 s wait.
        ModalWindows.instance.GetCurrent().ButtonYes();
        Assert.False(PlayerPrefs.HasKey("coins"));
        Assert.True(Options.data.music);
        Seconds(1.2f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void The_GDPR_window_saves_the_consents_opens_the_pages_and_is_recorded_as_shown()
    {
        // Opening the main-menu room on a fresh start brings up the GDPR window, which is found in
        // the scene one frame later.
        RoomManager.Instance.OpenRoom(RoomManager.Rooms.mainMenu);
        Frames(1);
        var gdpr = UnityEngine.Object.FindObjectOfType<GDPRWindow>();
        // Click invokes a button's onClick by child path, and T returns a numbered toggle inside
        // the settings window.
        void Click(string button) => gdpr.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        Toggle T(int i) => gdpr.settingsWindow.transform.Find("Toggle" + i).GetComponent<Toggle>();
        // The Settings button hides the main window. All three consent toggles start switched on.
        Click("MainWindow/Settings");
        Assert.False(gdpr.mainWindow.activeSelf);
        Assert.True(T(1).isOn && T(2).isOn && T(3).isOn);
        // Turning off toggles 1 and 3 should clear the ads and push consents and pass the ads
        // refusal on to the ad SDK, while analytics consent stays on.
        T(1).isOn = T(3).isOn = false;
        Assert.False(IronSource.Agent.Consent.Value);
        Assert.False(Options.data.consent_ads || Options.data.consent_push);
        Assert.True(Options.data.consent_analytic);
        Click("SettingsWindow/Back");
        // The Privacy and Terms buttons each open a page, and Application.OpenedURLs records them
        // in click order.
        Click("MainWindow/Privacy");
        Click("MainWindow/Terms");
        Assert.Equal(new[] { "https://example.com/privacy", "https://example.com/terms" }, Application.OpenedURLs);
        // The menu music must not start while the window is still waiting for an answer.
        Assert.DoesNotContain("Music_Chapter1_Love", DarkTonic.MasterAudio.MasterAudio.PlayedSounds);
        // Accepting records the window as shown in the options, hides it and only then starts the
        // chapter music.
        Click("MainWindow/Accept");
        Assert.True(Options.data.showGDPR);
        Assert.False(gdpr.gameObject.activeSelf);
        Assert.Contains("Music_Chapter1_Love", DarkTonic.MasterAudio.MasterAudio.PlayedSounds);
    }

    [Fact]
    public void The_info_popup_slides_in_with_the_term_of_its_event_and_out()
    {
        // InfoPopup reads its message Localize from inside a plashka child, and plashka is the
        // part that moves.
        var go = Make("InfoPopup");
        var plashka = Make("plashka", go.transform);
        var info = Add<InfoPopup>(go, ("message", Make("Message", plashka.transform, typeof(Localize)).GetComponent<Localize>()));
        // The popup starts inactive and is handed to a PopupManager, which shows it when the event
        // arrives.
        go.SetActive(false);
        Add<PopupManager>(Make("Popups"), ("infoPopup", info));
        Frames(1);
        // Dispatching SHOW_INFO_POPUP with a term activates the popup, sets that term on the
        // message and puts plashka at twice the screen height. From there it slides down to y 0
        // within 1.1 s.
        LeanTween.dispatchEvent(GameEvent.SHOW_INFO_POPUP, "titleEarnCrowns");
        Assert.True(go.activeSelf);
        Assert.Equal("titleEarnCrowns", info.message.Term);
        Assert.Equal(Screen.height * 2f, plashka.transform.localPosition.y, 1);
        Seconds(1.1f);
        Assert.Equal(0f, plashka.transform.localPosition.y, 1);
        // Close(0) slides the popup out, and once the animation ends the object is inactive.
        info.Close(0);
        Seconds(1.1f);
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void The_current_languages_flag_is_marked_and_device_locales_map_to_game_languages()
    {
        // Settings is built inactive. Russian's mark starts on and English's off, and enabling the
        // panel should mark the current language, English on a fresh start, and clear the other.
        var go = Make("Settings");
        go.SetActive(false);
        var flags = Make("Flags", go.transform);
        foreach (var lang in new[] { "English", "Russian" })
            Add<SetLanguage>(Make(lang, flags.transform), ("_Language", lang), ("mark", Make("Mark"))).mark.SetActive(lang == "Russian");
        Add<SettingsPanel>(go, ("flagsButtons", flags.transform));
        go.SetActive(true);
        Assert.True(flags.transform.Find("English").GetComponent<SetLanguage>().mark.activeSelf);
        Assert.False(flags.transform.Find("Russian").GetComponent<SetLanguage>().mark.activeSelf);

        // Device locales with no game language of their own map to one: Ukrainian and Kazakh map
        // to Russian, while German maps to itself.
        Assert.Equal("Russian", DeviceLocale.GetGameDeviceLocale("Ukrainian"));
        Assert.Equal("Russian", DeviceLocale.GetGameDeviceLocale("Kazakh"));
        Assert.Equal("German", DeviceLocale.GetGameDeviceLocale("German"));
    }

    [Fact]
    public void The_sound_button_shows_the_option_and_the_pause_menu_changes_both()
    {
        // Music is switched off before the buttons exist. Each button should take its sprite from
        // the saved option when created: off for music, on for sound.
        Sprite on = new Sprite(), off = new Sprite();
        Options.SetMusic(false);
        var music = Add<OnOffButton>(Make("Music", null, typeof(Image)), ("mainType", OnOffButton.ButtonType.music), ("onSprite", on), ("offSprite", off));
        var sound = Add<OnOffButton>(Make("Sound", null, typeof(Image)), ("mainType", OnOffButton.ButtonType.sound), ("onSprite", on), ("offSprite", off));
        Assert.Same(off, music.GetComponent<Image>().sprite);
        Assert.Same(on, sound.GetComponent<Image>().sprite);
        var pause = Make("Pause");
        pause.SetActive(false);
        // The pause menu's sound button works while the pause object is inactive. It turns the
        // sound option off, and the sound button's sprite follows.
        Add<UI_LevelPause>(pause, ("soundButton", sound)).SoundButton();
        Assert.Same(off, sound.GetComponent<Image>().sprite);
        Assert.False(Options.data.sound);
    }

    [Fact]
    public void Each_modal_window_calls_its_actions_closes_and_shows_again()
    {
        // Every WindowType goes through the same cycle. Yes closes the window and runs only the
        // yes action; a second showing closed with Escape runs the no action. Each type therefore
        // ends with one call of each.
        var modal = ModalWindows.instance;
        foreach (ModalWindows.WindowType type in Enum.GetValues(typeof(ModalWindows.WindowType)))
        {
            int yes = 0, no = 0;
            modal.ShowWindow(type, () => yes++, () => no++);
            Seconds(0.4f);
            var win = modal.GetCurrent();
            Assert.True(win.gameObject.activeSelf);
            // While a modal window is open, the current room is modalWindow.
            Assert.Equal(RoomManager.RoomUI.modalWindow, Room);
            win.ButtonYes();
            Seconds(0.6f);
            Assert.Null(modal.GetCurrent());
            // After closing, GetCurrent returns null and the first child of ModalWindows is
            // inactive.
            Assert.False(modal.transform.GetChild(0).gameObject.activeSelf);
            modal.ShowWindow(type, () => yes++, () => no++);
            Seconds(0.4f);
            Input.PressKey(KeyCode.Escape);
            Seconds(0.6f);
            Assert.Equal((1, 1), (yes, no));
            Assert.False(win.gameObject.activeSelf);
        }
    }

    [Fact]
    public void A_second_window_waits_for_the_first_and_texts_are_set()
    {
        var modal = ModalWindows.instance;
        // Two windows requested back to back queue up. The common window shows first, and the
        // need-to-pass window stays hidden until Escape closes the first.
        modal.ShowCommonWindow("noInternet");
        modal.ShowNeedToPassLevelsWindow("5");
        Seconds(0.4f);
        var common = modal.GetWindowByType(ModalWindows.WindowType.commonWindow);
        var pass = modal.GetWindowByType(ModalWindows.WindowType.needToPassLevel);
        Assert.Equal("noInternet", common.transform.Find("panel/Message").GetComponent<Localize>().Term);
        Assert.False(pass.activeSelf);
        Input.PressKey(KeyCode.Escape);
        Seconds(0.4f);
        Assert.True(pass.activeSelf);
        // The level count is written with one space on each side.
        Assert.Equal(" 5 ", pass.transform.Find("panel/Number").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void Show_and_hide_animations_end_in_their_state_and_call_back()
    {
        // One object carries three animation kinds, each with its own target and block object, so
        // a loop of Hide or Show drives alpha, position and scale together.
        var go = Make("Panel", null, typeof(RectTransform), typeof(CanvasGroup));
        var block = Make("Block");
        var moveBlock = Make("MoveBlock");
        var rt = go.GetComponent<RectTransform>();
        UIAnimationBase[] anims =
        {
            Add<AlphaOffUIAnimation>(go, ("canvasGroup", go.GetComponent<CanvasGroup>()), ("blockPanel", Make("AlphaBlock"))),
            Add<MoveUIAnimation>(go, ("panel", rt), ("start", Vector3.zero), ("end", new Vector3(0, 900, 0)), ("showFunc", EasingFunction.Ease.EaseOutBack), ("blockPanel", moveBlock)),
            Add<ScaleUIAnimation>(go, ("panel", rt), ("blockPanel", block)),
        };
        int done = 0;
        // While hiding, the scale animation's block is active. By 1.1 s all three callbacks have
        // run, the block is off, and the object sits at alpha 0, y 900 and scale x 0.
        foreach (var a in anims) a.Hide(() => done++);
        Seconds(0.5f);
        Assert.True(block.activeSelf);
        Seconds(0.6f);
        Assert.Equal(3, done);
        Assert.False(block.activeSelf);
        Assert.Equal((0f, 900f, 0f), (go.GetComponent<CanvasGroup>().alpha, rt.localPosition.y, rt.localScale.x));
        // Showing restores alpha 1, y 0 and scale 1 and calls each callback again, for six calls
        // in all.
        foreach (var a in anims) a.Show(() => done++);
        Seconds(1.1f);
        Assert.Equal(6, done);
        Assert.Equal((1f, 0f, 1f), (go.GetComponent<CanvasGroup>().alpha, rt.localPosition.y, rt.localScale.x));
        // Hiding with a null callback and deactivating the object one frame later should still
        // leave both block objects off.
        anims[1].Hide(null);
        anims[2].Hide(null);
        Frames(1);
        go.SetActive(false);
        Assert.False(moveBlock.activeSelf || block.activeSelf);
    }

    [Fact]
    public void UI_helpers_recolour_recentre_place_notify_and_size()
    {
        // ColorChanger moves to the next colour every 0.1 s. After 0.15 s the index is 1 (blue, so
        // green is 0), and after 0.27 s it has wrapped back to 0 with two colours.
        var img = Make("Img", null, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        var changer = Add<ColorChanger>(img.gameObject, ("colors", new[] { Color.red, Color.blue }), ("time", 0.1f));
        Seconds(0.15f);
        Assert.Equal((1, 0f), (changer.currentID, img.color.g));
        Seconds(0.12f);
        Assert.Equal(0, changer.currentID);

        // Two 100-wide children at x 0 and 200 span -50 to 250, whose centre is 100.
        // UIContainerPosition shifts both by -100 so the group is centred, giving -100 and 100.
        var box = Make("Box");
        foreach (var x in new[] { 0f, 200f })
        {
            var child = Make("C", box.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            child.sizeDelta = new Vector2(100, 100);
            child.localPosition = new Vector3(x, 0, 0);
        }
        box.AddComponent<UIContainerPosition>();
        Frames(1);
        Assert.Equal(-100f, box.transform.GetChild(0).localPosition.x, 1);
        Assert.Equal(100f, box.transform.GetChild(1).localPosition.x, 1);

        // UIPositionTransform moves its item to the world position of the given UI rect when
        // StartItem is called.
        var ui = Make("UI", null, typeof(RectTransform)).GetComponent<RectTransform>();
        ui.sizeDelta = new Vector2(2, 2);
        ui.position = new Vector3(3, 4, 0);
        Add<UIPositionTransform>(Make("Item"), ("UIObject", ui)).StartItem();
        Assert.Equal(new Vector3(3, 4, 0), GameObject.Find("Item").transform.position);

        // Two frames pass and the count is taken as a baseline first, so only a notification
        // caused by the text change is counted.
        int changes = 0;
        var label = Make("Label", null, typeof(Text)).GetComponent<Text>();
        Add<TextChangeNotifier>(label.gameObject).onTextChange.AddListener(() => changes++);
        Frames(2);
        int before = changes;
        label.text = "new";
        Frames(2);
        Assert.True(changes > before);

        // The balloon's y scale is chosen from the text's line count: three lines give 0.6 and
        // seven give 0.5.
        var text = Make("Hint", null, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
        var balloon = Make("Balloon", null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        var hint = Add<HintBalloonFixedSizes>(Make("HintItem"), ("text", text), ("balloon", balloon));
        text.text = "a\nb\nc";
        hint.UpdateScale();
        Assert.Equal(0.6f, balloon.transform.localScale.y);
        text.text = "1\n2\n3\n4\n5\n6\n7";
        hint.UpdateScale();
        Assert.Equal(0.5f, balloon.transform.localScale.y);

        // ShowMe activates a canvas that starts inactive.
        var canvas = Make("Canvas", null, typeof(UI_BaseCanvas));
        canvas.SetActive(false);
        canvas.GetComponent<UI_BaseCanvas>().ShowMe();
        Assert.True(canvas.activeSelf);
    }
}
