/*
 * Shows one receiver under a money packet. Reset binds a receiver record and an index, then fills
 * in the name, VIP level, icon, claim time and a description. The index fixes the row's slot at
 * -index * ItemHeight below its parent, which is why the expand methods tween toward that point.
 * The giver row drives these expand and shrink calls. They tween Alpha and local position, and
 * shrinking snaps the row to the origin, fully transparent and inactive.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class MoneyPacketReceiverItem:MonoBehaviour
{
	#region variable
	
	public UIWidget widget;
	
	public UILabel playerNameLabel;
	public VipItem vipItem;
	public HeadIconForScaleItem headIconItem;
	
	public UILabel timeLabel;
	public UILabel descriptionLabel;

	/// <summary>
	/// Slot in the parent list; it sets both the row's target y and the stagger delay of its expand
	/// animations.
	/// </summary>
	public int index;
	
	//实际的Receiver逻辑
	MoneyPacketReceiver mMoneyPacketReceiver;
	
	bool mIsInited=false;
	
	UIWidget[] widgetArray;
	
	float[] mWidgetAlphaArray;

	#endregion
	
	#region property

	
	public MoneyPacketReceiver MoneyPacketReceiver
	{
		get
		{
			return mMoneyPacketReceiver;
		}
	}

	public float Alpha
	{
		get
		{
			return widget.alpha;
		}
		set
		{
			widget.alpha = value;
		}
	}
	#endregion

	void Init()
	{
		if (!mIsInited)
		{
			widgetArray = GetComponentsInChildren<UIWidget>(true);
			
			if (widgetArray != null)
			{
				mWidgetAlphaArray = new float[widgetArray.Length];
				for (int i = 0; i < mWidgetAlphaArray.Length; i++)
				{
					mWidgetAlphaArray[i] = widgetArray[i].alpha;
				}
			}
			
			mIsInited = true;
		}
	}
	/// <summary>
	/// Row pitch used both for layout here and for the giver's height sums, so changing it changes
	/// both.
	/// </summary>
	public static int ItemHeight = 74;


	static public List<string> descriptionList = new List<string> {};
	static bool isInited = false;

	public void Reset(MoneyPacketReceiver pMoneyPacketReceiver, int pIndex)
	{
		index = pIndex;
		mMoneyPacketReceiver = pMoneyPacketReceiver;
		
		if(mMoneyPacketReceiver != null)
		{
			UpdateAll();
		}
	}

	#region Data 
	
	void UpdateAll()
	{
		UpdatePlayerInfo();
		UpdateTime();		
		UpdateDescription();
	}
	
	void UpdatePlayerInfo()
	{
		playerNameLabel.text = mMoneyPacketReceiver.playerName;			
		vipItem.VipLevel = mMoneyPacketReceiver.vipLevel;
		//设置头像
		headIconItem.HeadIconId = mMoneyPacketReceiver.headIconId;
	}
	
	void UpdateTime()
	{
		System.DateTime t = Constant.StampToDateTime(mMoneyPacketReceiver.ReceivedTime);
		timeLabel.text = string.Format("{0}:{1:00}:{2:00}",t.Hour,t.Minute,t.Second);
	}
	
	void UpdateDescription()
	{
		//根据领取包时间戳随机获取一个方式
		InitText();
		// Picks the wording from the claim timestamp, so the same claim always gets the same text.
		// The stamp modulo 736699 seeds a Random that picks 1 to the number of variants; for
		// example, three variants give has_received_money_packet_1, _2 or _3. With no variants
		// found, Next(1, 1) returns 1, so _1 is still requested.
		int randomSeed = System.Convert.ToInt32(MoneyPacketReceiver.ReceivedTime % 736699L);
		System.Random random = new System.Random(randomSeed);
		int ramdomIndex = random.Next(1,descriptionList.Count + 1);
		descriptionLabel.text = string.Format(LocalizationTool.GetText(string.Format("has_received_money_packet_{0}",ramdomIndex)),MoneyPacketReceiver.gainedMoneyAmount);
	}

	#endregion

	#region Animation

	Tweener mAlphaTween;
	Tweener mPositionTween;
	
	public void DoWholeExpandAnimation()
	{
		gameObject.SetActive(true);
		
		if(mAlphaTween != null)
		{
			mAlphaTween.Kill();
			mAlphaTween = null;
		}
		
		// Alpha starts fading after 0.1 s plus 0.03 s per index, and position starts moving after
		// 0.02 s per index. For example, index 2 fades from 0.16 s and moves from 0.04 s, so lower
		// rows trail upper ones.
		TweenParms alphaParm = new TweenParms().Prop("Alpha", 1f).Ease(EaseType.EaseInQuad).Delay(0.1f + index * 0.03f);
		mAlphaTween = HOTween.To(this, 0.3f, alphaParm);
		
		if(mPositionTween != null)
		{
			mPositionTween.Kill();
			mPositionTween = null;
		}
		
		TweenParms positionParm = new TweenParms().Prop("localPosition", new Vector3(0,- index * ItemHeight,0)).Ease(EaseType.EaseOutSine).Delay(index * 0.02f);
		mPositionTween =  HOTween.To(transform, 0.3f, positionParm);
	}

	public void DoDiffExpandAnimation(int diffCount)
	{
		gameObject.SetActive(true);
		
		if(mAlphaTween != null)
		{
			mAlphaTween.Kill();
			mAlphaTween = null;
		}
		
		TweenParms alphaParm = new TweenParms().Prop("Alpha", 1f).Ease(EaseType.EaseInQuad).Delay(0.1f + index * 0.03f);
		mAlphaTween = HOTween.To(this, 0.3f, alphaParm);
		
		if(mPositionTween != null)
		{
			mPositionTween.Kill();
			mPositionTween = null;
		}

		// Jumps the row to the slot it held before diffCount rows were inserted above it, then
		// slides it to its new slot with no delay. With index 4 and diffCount 3, it moves from -74
		// to -296.
		transform.localPosition = new Vector3(0, -(index - diffCount) * ItemHeight,0);
		
		TweenParms positionParm = new TweenParms().Prop("localPosition", new Vector3(0,- index * ItemHeight,0)).Ease(EaseType.EaseOutSine);
		mPositionTween =  HOTween.To(transform, 0.3f, positionParm);
	}
	
	public void DoShrinkAnimation()	// 退回收起状态(显示方式)
	{
		SetToShrinkState();
	}
	
	public void SetToExpandState()
	{
		gameObject.SetActive(true);
		
		if(mAlphaTween != null)
		{
			mAlphaTween.Kill();
			mAlphaTween = null;
		}
		if(mPositionTween != null)
		{
			mPositionTween.Kill();
			mPositionTween = null;
		}
		
		Alpha = 1;
		transform.localPosition = new Vector3(0,- index * ItemHeight,0);
	}
	
	/// <summary>
	/// Both tweens are killed before the values are written, so a running tween cannot overwrite
	/// the collapsed state. The object is then deactivated.
	/// </summary>
	public void SetToShrinkState()
	{
		if(mAlphaTween != null)
		{
			mAlphaTween.Kill();
			mAlphaTween = null;
		}
		if(mPositionTween != null)
		{
			mPositionTween.Kill();
			mPositionTween = null;
		}
		
		Alpha = 0;
		transform.localPosition = new Vector3(0,0,0);
		gameObject.SetActive(false);
	}
	#endregion

	/// <summary>
	/// Fills the shared variant list once per run by probing keys _1, _2 and onward until one is
	/// missing. The list is static, so every row shares it, and only its Count is read.
	/// </summary>
	static void InitText()
	{    
		if (!isInited)
		{
			for (int i=1; LocalizationTool.HasKey(string.Format("has_received_money_packet_{0}",i)); i++)
			{
				descriptionList.Add(LocalizationTool.GetText(string.Format("has_received_money_packet_{0}",i)));
			}
			
			isInited = true;
		}
	}
}
