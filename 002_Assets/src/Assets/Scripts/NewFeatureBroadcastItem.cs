/*
 * Plain data for one broadcast message; delay defaults to zero.
 */
using UnityEngine;

public class BroadcastMsg{
	public string nick;
	public int type;
	public string value1;
	public int value2;
	public float delay = 0f;
}
