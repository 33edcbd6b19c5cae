/*
 * Maps a system language name to the game locale: Belarusian, Ukrainian and Kazakh become Russian,
 * and every other name is returned unchanged.
 */
using UnityEngine;

public class DeviceLocale {

	public static string GetGameDeviceLocale(string locale)
	{
		if (locale == SystemLanguage.Belarusian.ToString() || locale == SystemLanguage.Ukrainian.ToString() || locale == "Kazakh")
		{
			return SystemLanguage.Russian.ToString();
		}
		else
		return locale;
	}
}
