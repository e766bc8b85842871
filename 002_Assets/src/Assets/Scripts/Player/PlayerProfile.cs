/*
 * The file is read into a dictionary on first access and kept in memory; every save updates the
 * dictionary and rewrites the whole file. The typed helpers store bools as "1"/"0" and ints and
 * dates in invariant culture, and each load falls back to a default when the key is missing or its
 * text does not parse. Each public pair fixes one setting's key and default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's local settings and saved values, kept in PlayerProfile.txt under persistentDataPath (one key=value a line).
/// </summary>
public static class PlayerProfile
{
    private const string FILE_NAME = "PlayerProfile.txt";

    /// <summary>
    /// Null until first access; after that the file is not read again, so later outside edits to it
    /// are not seen.
    /// </summary>
    private static Dictionary<string, string> values;

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
    }

    private static Dictionary<string, string> Values
    {
        get
        {
            if (values == null)
            {
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int index = line.IndexOf('=');
                        // Lines without '=' or starting with '=' are skipped, and the value is
                        // everything after the first '=', so "a=b=c" gives key a the value "b=c".
                        // A later line with the same key overwrites an earlier one.
                        if (index > 0)
                        {
                            values[line.Substring(0, index)] = line.Substring(index + 1);
                        }
                    }
                }
            }
            return values;
        }
    }

    private static void Save(string key, string value)
    {
        // The dictionary is updated first, so the rewritten file includes the new value.
        Values[key] = value;

        List<string> lines = new List<string>(Values.Count);
        foreach (KeyValuePair<string, string> kv in Values)
        {
            lines.Add(kv.Key + "=" + kv.Value);
        }
        // CreateDirectory does nothing when the folder already exists, and ensures it does before
        // the write.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(FilePath, lines.ToArray());
    }

    private static void SaveBool(string key, bool value)
    {
        Save(key, value ? "1" : "0");
    }

    private static bool LoadBool(string key, bool defaultValue)
    {
        string value;
        // Any stored text other than "1" reads as false; for example, "true" gives false.
        return Values.TryGetValue(key, out value) ? value == "1" : defaultValue;
    }

    private static void SaveInt(string key, int value)
    {
        Save(key, value.ToString(CultureInfo.InvariantCulture));
    }

    private static int LoadInt(string key, int defaultValue)
    {
        string value;
        int result;
        // "12" gives 12, while "abc" or a missing key gives the default.
        if (Values.TryGetValue(key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return defaultValue;
    }

    public static void SaveMusicMute(bool mute)
    {
        SaveBool("MusicMute", mute);
    }

    public static bool LoadMusicMute()
    {
        return LoadBool("MusicMute", false);
    }

    public static void SaveSoundMute(bool mute)
    {
        SaveBool("SoundMute", mute);
    }

    public static bool LoadSoundMute()
    {
        return LoadBool("SoundMute", false);
    }

    public static void SaveGraphicQuality(bool enhanced)
    {
        SaveBool("GraphicQuality", enhanced);
    }

    public static void SaveGraphicPM(bool enable)
    {
        SaveBool("GraphicPM", enable);
    }

    public static bool LoadGraphicPM()
    {
        return LoadBool("GraphicPM", false);
    }

    public static void SaveGraphicSunShine(bool enable)
    {
        SaveBool("GraphicSunShine", enable);
    }

    public static bool LoadGraphicSunShine()
    {
        return LoadBool("GraphicSunShine", false);
    }

    public static void SaveOnceHelpTipState(string tipKey, bool showed)
    {
        // The tip key is appended to a fixed prefix, so each tip keeps its own flag.
        SaveBool("OnceHelpTip_" + tipKey, showed);
    }

    public static bool LoadOnceHelpTipState(string tipKey)
    {
        return LoadBool("OnceHelpTip_" + tipKey, false);
    }

    public static void SaveEnterGameDate(DateTime date)
    {
        // The round-trip "o" format is parsed back with RoundtripKind, so the date keeps its Kind.
        Save("EnterGameDate", date.ToString("o", CultureInfo.InvariantCulture));
    }

    public static DateTime LoadEnterGameDate()
    {
        string value;
        DateTime date;
        if (Values.TryGetValue("EnterGameDate", out value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
        {
            return date;
        }
        // MinValue stands for "never saved" and also for text that does not parse.
        return DateTime.MinValue;
    }

    public static void SaveArmyAdjustFactor(int factor)
    {
        SaveInt("ArmyAdjustFactor", factor);
    }

    public static int LoadArmyAdjustFactor()
    {
        // The default is 1, not 0, when no factor is saved.
        return LoadInt("ArmyAdjustFactor", 1);
    }

    public static void SaveHideEmptyHeroGroupState(bool hide)
    {
        SaveBool("HideEmptyHeroGroup", hide);
    }

    public static bool LoadHideEmptyHeroGroupState()
    {
        return LoadBool("HideEmptyHeroGroup", false);
    }

    public static void SaveUpperExpandState(bool expanded)
    {
        SaveBool("UpperExpand", expanded);
    }

    public static bool LoadUpperExpandState()
    {
        return LoadBool("UpperExpand", false);
    }

    public static void SaveLowerExpandState(bool expanded)
    {
        SaveBool("LowerExpand", expanded);
    }

    public static bool LoadLowerExpandState()
    {
        // This is the only bool here that defaults to true.
        return LoadBool("LowerExpand", true);
    }

    public static void SaveCrazyCollectProgress(int progress)
    {
        SaveInt("CrazyCollectProgress", progress);
    }

    public static int LoadCrazyCollectProgress()
    {
        return LoadInt("CrazyCollectProgress", 0);
    }
}
