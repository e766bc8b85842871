/*
 * Summary row for one team member showing hero portrait, name, score and an MVP marker, with an
 * optional fade-in. Reset caches the child UIWidgets once and refreshes every part. The Alpha
 * setter pushes its value to all cached widgets, and PlayFadeInAnimation tweens that property with
 * HOTween. Highlights are hidden while fading and restored when the tween completes.
 */
using UnityEngine;

public class FamilyTeamMemberSummaryItem : MonoBehaviour {
	
	public UILabel playerNameLabel;
	public UILabel scoreLabel;
	
	public UISprite heroSprite;
	public UITexture heroTexture;
	
	public UISprite mvpSprite;
	
	public GameObject heroHighlightObject1;
	public GameObject heroHighlightObject2;
	
	private FamilyTeamMember familyTeamMember;
	private UIWidget[] widgetArray;
	/// <summary>
	/// HOTween reaches this through the property name "Alpha", so renaming the property breaks the
	/// fade.
	/// </summary>
	private float mAlpha;
	private Holoville.HOTween.Tweener mTweener;
	
	public float Alpha {
		get {
			return mAlpha;
		}
		set {
			mAlpha = value;
			// Before the first Reset, the value is only stored and no widget changes.
			if(widgetArray != null) {
				for(int i = 0; i < widgetArray.Length; i++) {
					widgetArray[i].alpha = mAlpha;
				}
			}
		}
	}
	
	public void Reset(FamilyTeamMember member) {
		if(widgetArray == null) {
			// Passing true includes inactive children, so widgets hidden now still follow later
			// alpha changes.
			widgetArray = GetComponentsInChildren<UIWidget>(true);
		}
		familyTeamMember = member;
		UpdateAll();
	}
	
	public void ItemOnClick() {
		if(familyTeamMember != null && familyTeamMember.playerHero != null){
			UISystem.ShowHeroDescDialog(familyTeamMember.playerHero, 0);
		}
	}
	
	public void PlayFadeInAnimation(float delay) {
		heroHighlightObject1.SetActive(false);
		heroHighlightObject2.SetActive(false);
		
		// Killing the old tween stops two tweens from driving Alpha at the same time.
		if(mTweener != null) {
			mTweener.Kill();
		}
		// With no member, the highlights stay off and alpha is left as it is.
		if(familyTeamMember == null) {
			return;
		}
		
		Alpha = 0;
		
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
		parms.Prop("Alpha", 1);
		parms.Delay(delay);
		// After the delay plus the 0.5 s fade, highlights return under the same rules as
		// UpdateHero; this reads playerHero without a null check.
		parms.OnComplete(() => {
			if(familyTeamMember.playerHero.ValidHeroSkillList.Count > 2) {
				heroHighlightObject2.SetActive(true);
			}
			if(familyTeamMember.playerHero.Level >= 50){			
				heroHighlightObject1.SetActive(true);
			}
		});

		mTweener = Holoville.HOTween.HOTween.To(this, 0.5f, parms);
		
	}
	
	private void UpdateAll() {
		UpdateHero();
		UpdatePlayerName();
		UpdatePlayerScore();
		UpdatePlayerMvp();
	}
	
	private void UpdateHero() {
		heroHighlightObject1.SetActive(false);
		heroHighlightObject2.SetActive(false);
		
		if(familyTeamMember != null && familyTeamMember.playerHero != null){
			heroSprite.gameObject.SetActive(false);
			heroTexture.gameObject.SetActive(true);
			
			Hero.LoadHeroImageScalable(familyTeamMember.playerHero.SpriteNameText, heroTexture, true, 1.0f);
			
			if(familyTeamMember.playerHero.ValidHeroSkillList.Count > 2) {
				heroHighlightObject2.SetActive(true);
			}
			if(familyTeamMember.playerHero.Level >= 50){			
				heroHighlightObject1.SetActive(true);
			}
		} else {
			// Without a hero both portrait objects are hidden, and heroSprite is never shown in
			// either branch.
			heroSprite.gameObject.SetActive(false);
			heroTexture.gameObject.SetActive(false);
		}
	}
	
	private void UpdatePlayerName() {
		if(familyTeamMember != null) {
			playerNameLabel.text = familyTeamMember.playerName;
			// The local player's name is tinted, and every other name is white.
			if(familyTeamMember.playerId != Player.UID) {
				playerNameLabel.color = Color.white;
			} else {
				playerNameLabel.color = Constant.ColorByteToFloat(216, 255, 0, 255);
			}
		} else {
			playerNameLabel.text = string.Empty;
		}
	}
	
	private void UpdatePlayerScore() {
		if(familyTeamMember != null) {
			scoreLabel.text = familyTeamMember.playerScore.ToString();
		} else {
			scoreLabel.text = string.Empty;
		}
	}
	
	private void UpdatePlayerMvp() {
		// The marker starts hidden so a reused row with a null member shows no MVP.
		mvpSprite.gameObject.SetActive(false);
		
		if(familyTeamMember != null) {
			int score = familyTeamMember.playerScore;
			
			// A member is MVP unless some other member scores strictly higher, so ties share it:
			// with scores 40, 40 and 30, both 40s show the marker.
			bool isMvp = true;
			
			for(int i = 0; i < familyTeamMember.familyTeam.familyMemberList.Count; i++) {
				// Null entries and the member's own entry (matched by playerId) are skipped.
				if(familyTeamMember.familyTeam.familyMemberList[i] == null || familyTeamMember.playerId == familyTeamMember.familyTeam.familyMemberList[i].playerId) {
					continue;
				}
				
				if(score < familyTeamMember.familyTeam.familyMemberList[i].playerScore) {
					isMvp = false;
					break;
				}
			}
			
			mvpSprite.gameObject.SetActive(isMvp);
		}
	}
}
