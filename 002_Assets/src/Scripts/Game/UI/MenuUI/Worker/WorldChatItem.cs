/*
 * Shows one world chat message. Setting WorldChatData writes the speaker name, time and text to
 * the labels, and colors the name and time differently for the player's own messages.
 */
using UnityEngine;
using System;

public class WorldChatItem : MonoBehaviour {
    public UILabel speakerNameLabel;
    public UILabel timeLabel;
    public UILabel wordsLabel;
    private WorldChatData worldChatData;
    public WorldChatData WorldChatData {
        get {
            return worldChatData;
        }
        set {
            worldChatData = value;
            if (worldChatData != null) {
                speakerNameLabel.text = worldChatData.playerName;
                // time is in milliseconds since the Unix epoch. ToLocalTime treats the
                // unspecified-kind epoch as UTC, so 3600000 shows as 01:00:00 plus the local
                // offset.
                DateTime tempDateTime = new DateTime(1970, 1, 1).ToLocalTime().AddMilliseconds(worldChatData.time);
                timeLabel.text = tempDateTime.ToString("HH:mm:ss");
                wordsLabel.text = worldChatData.words;
                // Messages whose uid matches Player.UID use the My colors.
                if (worldChatData.uid != Player.UID) {
                    timeLabel.color = TimeColor;
                    speakerNameLabel.color = NameColor;
                }
                else {
                    timeLabel.color = MyTimeColor;
                    speakerNameLabel.color = MyNameColor;
                }
            }
        }
    }
    private readonly Color NameColor = new Color(1, 0.9137255f, 0.44705883f, 1);
    private readonly Color TimeColor = Color.white;
    private readonly Color MyNameColor = new Color(0.13333334f, 0.41960785f, 0.19215687f, 1);
    private readonly Color MyTimeColor = new Color(0.26666668f, 0.3764706f, 0.26666668f, 1);
}
