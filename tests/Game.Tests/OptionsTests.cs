/*
 * Checks that changing one option raises the update event, writes JSON under the Options
 * preference key, and reloads with the other options untouched.
 */
using UnityEngine;
using Xunit;

public class OptionsTests : Scene
{
    [Fact]
    public void A_setting_is_saved_under_Options_and_read_back()
    {
        int updates = 0;
        Options.OnOptionsUpdate += () => updates++;
        Options.SetMusic(false);
        Assert.True(updates > 0);
        Assert.Contains("\"music\":false", PlayerPrefs.GetString("Options"));

        Options.LoadData();
        Assert.False(Options.data.music);
        Assert.True(Options.data.sound);
    }
}
