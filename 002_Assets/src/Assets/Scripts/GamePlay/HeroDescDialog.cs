/*
 * Hero detail popup. Start draws the scroll region one depth above the enclosing panel and hides
 * the page. ShowHeroDescDialog fills in the detail item and shows it, and does nothing for a null
 * hero.
 */
using UnityEngine;
using SLGSanGuo.DataClass;

public class HeroDescDialog : BaseUI 
{
	public HeroDetailItem heroDetailItem;
	public UIPanel scrollRegionPanel;
	
	void Start()
	{
		var panel = pageGameObject.GetComponentInParent<UIPanel>();
		if (panel != null)
		{
			scrollRegionPanel.depth = panel.depth + 1;
		}
		pageGameObject.SetActive(false);
	}
	
	public void ShowHeroDescDialog(Hero whichHero, int enterPosition = 0)
	{
		if(whichHero != null)
		{
			heroDetailItem.Hero = whichHero;
			// The evolution button starts visible only for a gained hero below evolution level 2.
			// Case 0 then hides it along with the upgrade region, and every other value keeps this
			// default.
			heroDetailItem.evolutionButton.SetActive(whichHero.Gained && whichHero.ELevel < 2);
			
			//普通武将 0:建筑-招贤堂 1:建筑-校场 2:关卡副将 3:pvp副将
			//非普通武将 0:建筑-招贤堂 1:建筑-校场 2:关卡副将 3:pvp副将 4:加入武将
			switch(enterPosition)
			{
			case 0:
				heroDetailItem.evolutionButton.SetActive(false);
				heroDetailItem.upgradeRegion.SetActive(false);
				break;
			case 1:
				break;
			case 2:
				break;
			case 3:
				break;
			case 4:
				break;
			}
			
			pageGameObject.SetActive(true);
		}
	}
	
	public void CloseOnClick()
	{
		pageGameObject.SetActive(false);
	}
}
