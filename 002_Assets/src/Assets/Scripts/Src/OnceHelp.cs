/*
 * Keeps one-time help tip flags in a static dictionary backed by PlayerProfile storage, saving
 * each key under its enum name. Init loads eight keys, and SaveShowState updates the cache and
 * storage together. LoadShowState reads the cache and falls back to storage for keys that were
 * never loaded.
 */
using System;
using System.Collections.Generic;

public class OnceHelpTipRecorder
{
    public static Dictionary<OnceHelpTipKey, bool> dict = new Dictionary<OnceHelpTipKey, bool>();

    public static void Init()
    {
        LoadSavedValue(OnceHelpTipKey.armyTrain);
        LoadSavedValue(OnceHelpTipKey.family);
        LoadSavedValue(OnceHelpTipKey.heroTrain);
        LoadSavedValue(OnceHelpTipKey.invade);
        LoadSavedValue(OnceHelpTipKey.tournament);
        LoadSavedValue(OnceHelpTipKey.vassal);
        LoadSavedValue(OnceHelpTipKey.robber);
        LoadSavedValue(OnceHelpTipKey.attackCity);
    }

    private static void LoadSavedValue(OnceHelpTipKey key)
    {
        string savedKey = Convert.ToString(key);
        // An existing entry is overwritten instead of added again, so calling Init a second time
        // refreshes from storage and does not throw on duplicate keys.
        if (dict.ContainsKey(key))
        {
            dict[key] = PlayerProfile.LoadOnceHelpTipState(savedKey);
        }
        else
        {
            dict.Add(key, PlayerProfile.LoadOnceHelpTipState(savedKey));
        }
    }

    public static void SaveShowState(OnceHelpTipKey key, bool showed)
    {
        string savedKey = Convert.ToString(key);

        if (dict.ContainsKey(key))
        {
            dict[key] = showed;
        }
        else
        {
            dict.Add(key, showed);
        }

        PlayerProfile.SaveOnceHelpTipState(savedKey, showed);
    }

	public static bool LoadShowState(OnceHelpTipKey key)
	{
		string savedKey = Convert.ToString(key);
		if (dict.ContainsKey(key))
		{
			return dict[key];
		}
		else
		{
			// This fallback value is not stored in the cache, so each later call for such a key
			// reads storage again.
			return PlayerProfile.LoadOnceHelpTipState(savedKey);
		}
    }
}
