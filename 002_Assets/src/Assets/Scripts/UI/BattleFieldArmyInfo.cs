/*
 * Battlefield view for one army: text for soldiers and heroes, a detail panel that can be toggled,
 * and a green or red arrow. DetailIsShow only stores a flag and does not call ShowDetail, so
 * callers keep the two in step.
 */
using UnityEngine;

public class BattleFieldArmyInfo : MonoBehaviour {
	public GameObject arrowGreen;
	public GameObject arrowRed;
	public GameObject detail;

	public UILabel soldierLabel;
	public UILabel heroLabel;
	private bool showDetail;

	public string SoldierLabel{
		set{ this.soldierLabel.text = value;}
		get{ return this.soldierLabel.text; }
	}

	public string HeroLabel{
		set{ this.heroLabel.text = value;}
		get{ return this.heroLabel.text; }
	}

	public void ShowDetail(bool show){
		this.detail.SetActive(show);
	}

	public bool DetailIsShow{
		set{ this.showDetail = value; }
		get{ return this.showDetail; }
	}

	public void ShowArrow(bool green){
		this.arrowGreen.SetActive(green);
		this.arrowRed.SetActive(!green);
	}

	public void HideAllArrow() {
		this.arrowGreen.SetActive(false);
		this.arrowRed.SetActive(false);
	}
}
