/*
 * Carries a pending request's reply handler together with its data, key, message and two flags.
 * Each constructor sets one of the two handler fields and nulls the other, so the two signatures
 * never both hold a handler.
 */
using SimpleJson;
using System;
public class CallBackItem 
{
	public System.Action<JsonObject,JsonObject> callback2;
	public System.Action<JsonObject> callback;
	public JsonObject data;
	public string requestKey;
	public JsonObject msg;
	public bool justOne;
	
	/// <summary>
	/// Defaults to true, both here and in both constructors' optional parameters.
	/// </summary>
	public bool needMask = true;
	public CallBackItem(System.Action<JsonObject> callback, JsonObject data, string requestKey, JsonObject msg, bool needMask = true, bool justOne = false)
	{
		this.callback2 = null;
		this.callback = callback;
		this.data = data;
		this.requestKey = requestKey;
		this.msg = msg;
		this.needMask = needMask;
		this.justOne = justOne;
	}
	
	public CallBackItem(System.Action<JsonObject,JsonObject> callback2, JsonObject data, string requestKey, JsonObject msg, bool needMask = true, bool justOne = false)
	{
		this.callback2 = callback2;
		this.callback = null;
		this.data = data;
		this.requestKey = requestKey;
		this.msg = msg;
		this.needMask = needMask;
		this.justOne = justOne;
	}
}
