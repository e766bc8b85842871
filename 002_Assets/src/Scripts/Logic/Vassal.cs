/*
 * Holds one vassal's tax state and computes the tax accrued since taxStartTime, capped at a
 * storage limit that depends on the tax level and the player's VIP level. Killing the vassal's
 * robbers goes through the server, and robberCount resets only after a reply with the OK code.
 */
using UnityEngine;
using SimpleJson;

public class Vassal{

	public int playerId;
	public string playerName;
	public int headIcon;
	public int currrentLevel;
	public int tBid;
	public long taxStartTime;
	public ResourceId vassalResourceId;
	public int taxLevel;
	public int robberCount;
	public int lastTaxCount;
	

	
	
	private int taxDuration;
	public int CurrentTaxCount
	{
		get{
			// taxStartTime is divided by 1000 before it is compared with server time, and accrual
			// counts only whole minutes because taxDuration / 60 is integer division.
			taxDuration = System.Convert.ToInt32(GameSystem.GetCurrentServerTime() - System.Convert.ToDouble(taxStartTime / 1000));
			// Example: a base rate of 10 plus a VIP bonus of 2 over 150 seconds gives 12 * 2 = 24,
			// which is returned unless MaxResourceCount is smaller.
			int resultCount = (DataManager.GetVassalData(taxLevel).ResourceIdToCount[System.Convert.ToInt32(vassalResourceId)] + DataManager.GetVipData(Player.Vip).SubTaxSpeedPlus) *(taxDuration / 60) ;
			int resultMaxCount = MaxResourceCount;
			return resultCount > resultMaxCount ? resultMaxCount : resultCount;
		}
	}
	
	public int MaxResourceCount
	{
		get{
			return DataManager.GetVassalData(taxLevel).MaxResource + DataManager.GetVipData(Player.Vip).SubTaxStorePlus;
		}
	}
	
	public System.Action Event_Robber_Killed;
	
	void KillVassalRobberCallback(JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("KillVassalRobberCallback --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			KillVassalRobberSuccess();
		}
	}
	
	void KillVassalRobberSuccess()
	{
		robberCount = Constant.TAX_AVAILABLE_ROBBER_THRESHOLD;
		if (Event_Robber_Killed != null)
		{
			Event_Robber_Killed();
		}
	}
	
	public void KillVassalRobber()
	{
		// Sends the request only while robberCount is above the threshold; on success the count is
		// set back to exactly that threshold.
		if(robberCount > Constant.TAX_AVAILABLE_ROBBER_THRESHOLD)
		{
			SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
			NetworkManager.KillVassalRebber(tBid,KillVassalRobberCallback);
		}
	}
	
}
