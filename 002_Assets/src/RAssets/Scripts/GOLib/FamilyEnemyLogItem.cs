/*
 * Renders one enemy-log entry. Setting FamilyEnemyLog redraws the local time and a log line whose
 * family and player names are tagged links. A click opens the profile behind the link under the
 * touch.
 */
using System;
using UnityEngine;


public class FamilyEnemyLogItem : MonoBehaviour {
	
	public UILabel logLabel;
	public UILabel timeLabel;
	
	private FamilyEnemyLog mFamilyEnemyLog;
	
	public FamilyEnemyLog FamilyEnemyLog{
		get{
			return mFamilyEnemyLog;
		}
		set{
			mFamilyEnemyLog = value;
			UpdateAll();
		}
	}
	
	private void UpdateAll() {
		if (mFamilyEnemyLog == null) {
			return;
		}
		UpdateTimeLabel();
		UpdateLogLabel();
	}
	
	private void UpdateTimeLabel() {
		DateTime date = new DateTime(1970,1,1).ToLocalTime().AddMilliseconds(mFamilyEnemyLog.time);
		timeLabel.text = date.ToString("MM/dd HH:mm:ss");
	}
	
	private void UpdateLogLabel() {
		// logText is a format string: {0} receives the yellow underlined family link with url f
		// plus familyId, and {1} the orange player link with url p plus playerId.
		string familyName = string.Format("[ffff00][u][url={1}]{0}[/url][/u][-]",mFamilyEnemyLog.familyName,"f"+mFamilyEnemyLog.familyId);
		string playerName = string.Format("[ff7733][u][url={1}]{0}[/url][/u][-]",mFamilyEnemyLog.playerName,"p"+mFamilyEnemyLog.playerId);
		logLabel.text = string.Format(mFamilyEnemyLog.logText,familyName,playerName);
	}
	
	public void ItemOnClick() {
		string url = logLabel.GetUrlAtPosition(UICamera.lastWorldPosition);
		if (!string.IsNullOrEmpty(url)) {
			// The first character picks family or player and the rest is the id, so f42 opens
			// family 42. Ids of 0 or less are ignored.
			if (url[0] == 'f') {
				int familyId = Convert.ToInt32(url.Substring(1,url.Length-1));
				if (familyId > 0) {
					UISystem.Instance.playerInfoUI.EnterMeWithFamilyId(familyId);
				}
			}else if (url[0] == 'p') {
				int playerId = Convert.ToInt32(url.Substring(1,url.Length-1));
				if (playerId > 0) {
					UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.familyEnemy,playerId,PKType.FromRank);
				}
			}
		}
	}
	
	
}
