/*
 * Shows one day of a family check-in calendar. Setting FamilySigningData hides every prize view,
 * shows only the one matching Reward1Type and writes Reward1Num into the number label. The SetAs
 * methods set the day's look, and IsChecked toggles the checked-in flag.
 */
using UnityEngine;
using SLGSanGuo.DataClass;

public class CheckInItem : MonoBehaviour {
	public UISprite prizeResource;
	public UISprite prizeSoldier;
	public UITexture prizeHero;
	public GameObject prizeAP;
	public UILabel numberLabel;
	public UISprite foreground;
	public GameObject todayCheckInFlag;
	private FamilySigningData familySigningData;

	public bool IsChecked
	{
		// The flag's active state is the only storage for this value.
		get { return todayCheckInFlag.activeSelf; }
		set { todayCheckInFlag.SetActive(value); }
	}

	public FamilySigningData FamilySigningData
	{
		get { return familySigningData; } 
		set
		{
			familySigningData = value;

			if (familySigningData != null)
			{
				HideAllPrize();

				// Resource and APItem rewards both use the resource sprite, looked up by Reward1ID
				// cast to ResourceId. A type matching none of the branches leaves all prize views
				// hidden while the number is still shown.
				if (familySigningData.Reward1Type == (int)FamilySigningData.PrizeType.Resource ||
				    familySigningData.Reward1Type == (int)FamilySigningData.PrizeType.APItem)
				{
					prizeResource.spriteName = GameSystem.Resources[(ResourceId)familySigningData.Reward1ID].SpriteNameText;
					prizeResource.MakePixelPerfect();
					prizeResource.gameObject.SetActive(true);
				}
				else if (familySigningData.Reward1Type == (int)FamilySigningData.PrizeType.Hero)
				{
					SLGSanGuo.DataClass.HeroData heroData = DataManager.GetHeroData(familySigningData.Reward1ID);

					Hero.LoadHeroImageScalable(heroData.Image,prizeHero,true,1);
					prizeHero.gameObject.SetActive(true);
				}
				else if (familySigningData.Reward1Type == (int)FamilySigningData.PrizeType.Soldier)
				{
					prizeSoldier.spriteName = GameSystem.Soldiers[(SoldierId)familySigningData.Reward1ID].SpriteNameText; 
					prizeSoldier.MakePixelPerfect();
					prizeSoldier.gameObject.SetActive(true);
				}
				else if (familySigningData.Reward1Type == (int)FamilySigningData.PrizeType.APAdded)
				{
					prizeAP.SetActive(true);
				}

				numberLabel.text = familySigningData.Reward1Num.ToString();
			}
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetAsHistory()
	{
		foreground.gameObject.SetActive(true);
		// Past days get the foreground at half alpha; today and future days hide it, so they look
		// the same here.
		foreground.alpha = 0.5f;
	}
	
	public void SetAsToday()
	{
		foreground.gameObject.SetActive(false);
	}

	public void SetAsFuture()
	{
		foreground.gameObject.SetActive(false);
	}

	private void HideAllPrize()
	{
		prizeResource.gameObject.SetActive(false);
		prizeHero.gameObject.SetActive(false);
		prizeSoldier.gameObject.SetActive(false);
		prizeAP.SetActive(false);
	}
}
