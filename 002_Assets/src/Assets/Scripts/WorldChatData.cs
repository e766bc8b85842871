/*
 * Plain record of one world chat message: sender and time.
 */
using UnityEngine;

public class WorldChatData {
	public int uid;
	public string playerName;
	public string words;
	public long time;
}
