/*
 * Base for icon widgets: RefreshIcon draws an adapted item and is a no-op here for subclasses to
 * override, and UsedIconItemType records which icon kind a panel uses, starting as nothing (-1).
 */
using UnityEngine;

public class BaseIconItem : MonoBehaviour {

	#region Public API

	/// <summary>
	/// 根据基础的适配item进行显示
	/// </summary>
	public virtual void RefreshIcon(BaseAdaptedItemData pItem){}
	
	/// <summary>
	/// 面板所使用item的类型
	/// </summary>
	public virtual IconItemType UsedIconItemType{get{return mItemType;}set{mItemType = value;}}
	#endregion

	#region 子类属性
	private IconItemType mItemType = IconItemType.nothing;
	public enum IconItemType{
	
		nothing = -1,
		
		common = 0,
		
		soldier = 1,//兵
		
		hero = 2,//武将
		heroSoul = 3,//英魂
		
		vipExp = 4,//vip经验
	
	}
	#endregion
	
	#region 子类事件
	#endregion
	
}
