using SimpleJson;
using SLGSanGuo.DataClass;
using System;
using UnityEngine;

/// <summary>
/// Army academy research.<br />
/// All data that relevant to a single research on the <see cref="ArmyAcademyUI"/>.<br />
/// the research contain two kind of type: </br>
/// 1. ArmyStrategy research (or AcademyData.ResearchType = 2)<br />
/// 2. Soldier transfer    research (or AcademyData.ResearchType = 1)
/// </summary>
public class ArmyAcademyResearch
{
	public Action<ArmyAcademyResearch> Event_StateChanged;
	public Action Event_ResearchStarted;
	public Action Event_ResearchFinished;

	/// <summary>
	/// Falls back to level 1 data when this academy level has none, so later members can use
	/// mAcademyData unless level 1 is also missing.
	/// </summary>
	public ArmyAcademyResearch(int academyLevel,Soldier pSoldier)
	{
		mAcademyData = DataManager.GetAcademyData(academyLevel);
		if (mAcademyData == null)
		{
			mAcademyData = DataManager.GetAcademyData(1);
		}
		mSoldier = pSoldier;
		RenewResearchName();
	}
	private Soldier mSoldier;
	public Soldier Soldier
	{
		get{return mSoldier;}
	}

	private AcademyData mAcademyData;

	private ArmyAcademyResearchType mState;

	private long mResearchEndTime = 0;
    private bool mIsResearching = false;

	private string mResearchName;

    /// <summary>
    /// Is researching.
    /// </summary>
    public bool IsResearching
	{
		get { return mIsResearching; }
		set { mIsResearching = value; }
	}

	/// <summary>
    /// Determine <see cref="ArmyAcademyResearchType"/> of this research.<br />
    /// General only have two type: <br />
    /// 1. SoldierTransfer <br />
    /// 2. ArmyStrategy    <br />
	/// </summary>
	/// <returns>
    /// 1 = SoldierTransfer;
    /// 2 = ArmyStrategy
    /// </returns>
	public int ResearchType
	{
		get{return mAcademyData.ResearchType;}
	}

	/// <summary>
	/// Gets the required military academy Level to start this research.
	/// </summary>
	/// <value>The required level.</value>
	public int RequiredLevel
	{
		get{return mAcademyData.MaxLevel;}
	}

	/// <summary>
    /// Gets the size of <see cref="ArmyGroup.Soldier"/><see cref="Soldier.ELevel"/> needs to be after this research.
	/// </summary>
	/// <value>The target E level.</value>
	public int TargetELevel
	{
		// TargetELevel and TargetSoldierSkillId both read ResearchValue. ResearchType decides
		// which meaning applies: 1 is an ELevel, 2 is a skill id.
		get{return mAcademyData.ResearchValue;}
	}

	/// <summary>
    /// Gets the id of skill this <see cref="Soldier"/> could only OBTAIN if complete this research.
	/// </summary>
	/// <value>The target SoldierSkillId.</value>
	public int TargetSoldierSkillId
	{
		get{return mAcademyData.ResearchValue;}
	}

	/// <summary>
    /// Gets how many time-changing steps need to be done.<br />
    /// < ref>说明：点兵升级，普通升级类型，值+1</ref>
	/// <value>The soldier transfer.</value>
	public int SoldierTransfer
	{
		get{return mAcademyData.SoldierTransfer;}
	}
	
	/// <summary>
	/// Gets the research time.<br />
	/// Doesn't effect by <see cref="Hero"/> or <see cref="Buff"/>.
	/// </summary>
	/// <value>The research time.</value>
	public int ResearchTime
	{
		get { return mAcademyData.ResearchTime; }
	}

	public AcademyData AcademyData
	{
		get{return mAcademyData;}
	}

    /// <summary>
    /// Gets or sets the state of <see cref="ArmyAcademyResearch"/>.
    /// <see cref="ArmyAcademyResearchType"/>
    /// </summary>
    /// <value>The state of the research.</value>
    public ArmyAcademyResearchType State
	{
		get {return mState;}
		set 
		{
			mState = value;
			if (Event_StateChanged != null)
			{
				Event_StateChanged(this);
			}
		}
	}

	#region Time
	/// <summary>
	/// Gets the research complete rate.So the UITable could use this to change alpha of the bar.
	/// </summary>
	/// <value>The Progress.moved from "1-0".</value>
	public float ResearchCompleteRate
	{
		get
		{
            if (mIsResearching)
            {
                // Times are in ms and ResearchTime is in minutes, so this is 1 - remaining /
                // total. Example: 10 minutes (600 s) with 300000 ms left gives 300000 / 600 = 500,
                // then 500 / 1000 = 0.5, so the rate is 0.5.
                return 1 - Convert.ToSingle( (mResearchEndTime - GameSystem.GetCurrentServerTimeLong()) / (ResearchTime * 60) / 1000f);
            }
            return 1f;
		}
	}

	/// <summary>
	/// Gets the research remaining time (second).<br />
	/// Doesn't effect by <see cref="Hero"/> or <see cref="Buff"/>.
	/// </summary>
	/// <value>The research remaining time.(second)</value>
	public int ResearchRemainingTime
	{
		get 
		{
			// Converts ms to whole seconds, clamped at 0 once the end time has passed.
			int time = Convert.ToInt32((mResearchEndTime - GameSystem.GetCurrentServerTimeLong()) / 1000);
			return time > 0 ? time : 0;
		}
	}

	/// <summary>
    /// Gets the cost in <see cref="Constant.DIAMOND_ID"/> of <see cref="ArmyAcademyUI.btnInstantFinish"/>.
	/// Doesn't effect by <see cref="Hero"/> or <see cref="Buff"/>.
	/// </summary>
	/// <value>The instant finish diamond cost.</value>
	public int InstantFinishDiamondCost
	{
		get{return Constant.TimeToDiamondCost((mResearchEndTime - GameSystem.GetCurrentServerTimeLong()) / 1000f);}
	}
	#endregion

	public String ResearchName
	{
		get { return mResearchName; }
	}

    /// <summary>
    /// Check and update the state.
    /// </summary>
    public void CheckState()
    {
        // The lock check comes first. A ResearchType other than 1 or 2 leaves State unchanged.
        if (GameSystem.Buildings[BuildingId.ArmyAcademy].Level < mAcademyData.AcademyLevel)
        {
            State = ArmyAcademyResearchType.locked;
        }
        else 
        {
            if (mAcademyData.ResearchType == 1)
            {
                if(mSoldier.ELevel >= TargetELevel)
                {
                    State = ArmyAcademyResearchType.finished;
                }
                else
                {
                    State = ArmyAcademyResearchType.available;
                }
            }
            else if (mAcademyData.ResearchType == 2)
            {
                if (mSoldier.OwnedSkillIdList.Contains(TargetSoldierSkillId))
                {
                    State = ArmyAcademyResearchType.finished;
                }
                else
                {
                    State = ArmyAcademyResearchType.available;
                }
            }
        }
    }

	#region research Timer
	protected virtual void StartResearchTimer(long pTrainEndTime)
	{
		State = ArmyAcademyResearchType.process;
		mResearchEndTime = pTrainEndTime;
		// Removing before adding keeps exactly one subscription when the timer is restarted.
		GameSystem.Instance.Event_Update -= UpdateResearchTimer;
		GameSystem.Instance.Event_Update += UpdateResearchTimer;
	}

	protected virtual void UpdateResearchTimer()
	{
		long time = mResearchEndTime - GameSystem.GetCurrentServerTimeLong();
		if (time < 0)
		{
			// Unsubscribe first so the finish request is sent once. If IsResearching is false,
			// only the finished event is raised.
			GameSystem.Instance.Event_Update -= UpdateResearchTimer;
			if (IsResearching)
			{
				FinishResearch();
			}
			else 
			{
				if (Event_ResearchFinished != null)
				{
					Event_ResearchFinished();
				}
			}
		}
	}
	#endregion

    /// <summary>
    /// Starts the research.<br />
    /// You could NOT cancel it.
    /// </summary>
    public void StartResearch()
    {
        NetworkManager.ArmyStartResearch(mSoldier.Id, ResearchType, AcademyData.ResearchValue, ArmyStartResearchCallback);
    }

    /// <summary>
    /// Do <see cref="InstantResearch"/> with diamond.
    /// </summary>
    public void InstantResearch()
    {
        NetworkManager.ArmyFinishResearch(mSoldier.Id, ResearchType, AcademyData.ResearchValue, true, ArmyFinishResearchCallback);
    }

    /// <summary>
    /// Processs this research.<br />
    /// You could NOT cancel it.
    /// </summary>
    /// <param name="endTime">End time.</param>
    public void ContinueResearch(long endTime)
    {
        IsResearching = true;
        StartResearchTimer(endTime);
    }

    /// <summary>
    /// Finishs the research.<br />
    /// You could NOT cancel it.
    /// </summary>
    public void FinishResearch()
    {
        NetworkManager.ArmyFinishResearch(mSoldier.Id, ResearchType, AcademyData.ResearchValue, false, ArmyFinishResearchCallback);
    }

	public void StopResearch()
	{
		mResearchEndTime = 0;
		IsResearching = false;
		GameSystem.Instance.Event_Update -= UpdateResearchTimer;
	}

	private void ArmyStartResearchCallback(JsonObject data, JsonObject msg)
	{
		int code = Convert.ToInt32(data["code"]);
		
		Debug.Log(String.Format("ArmyStartResearchCallback --------------- with code:{0} data:{1}",
		                        code, data));
		
		if (NetworkManager.CODE_OK == code)
        {
			// These are parallel arrays: cutRids[i] is the resource whose new count is nums[i].
			JsonArray nums = data["newNums"] as JsonArray;
			JsonArray cutRids = data["cutRids"] as JsonArray;
			for (int i = 0; i < nums.Count; i++)
			{
				GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(cutRids[i]), Convert.ToInt32(nums[i]));
			}
			
			long cdend = Convert.ToInt64(data["cdend"]);
			
			IsResearching = true;
			
			StartResearchTimer(cdend);
			UISystem.Instance.armyAcademyUI.CurrentResearch = this;
			if (Event_ResearchStarted != null)
			{
				Event_ResearchStarted();
			}
        }
	}

	private void ArmyFinishResearchCallback(JsonObject data, JsonObject msg)
	{
		int code = Convert.ToInt32(data["code"]);
		
		Debug.Log(String.Format("ArmyFinishResearchCallback --------------- with code:{0} data:{1}",
		                        code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			long leftTime = Convert.ToInt64(data["leftTime"]);
			int isInstant = Convert.ToInt32(data["isInstant"]);
			int diamond = Convert.ToInt32(data["diamond"]);

			// If the server still reports time left in seconds, the timer restarts with end = now
			// + leftTime * 1000 ms instead of finishing.
			if (leftTime > 0)
			{
                StartResearchTimer(leftTime * 1000 + GameSystem.GetCurrentServerTimeLong());
				return ;
			}
            if (isInstant == 1)
            {
                // An instant finish returns the new diamond balance, which is stored as an
                // absolute value.
                Player.YuanBao = diamond;
            }



            State = ArmyAcademyResearchType.finished;
            StopResearch();
            // CurrentResearch is cleared only while it still points at this research.
            if (UISystem.Instance.armyAcademyUI.CurrentResearch == this)
            {
                UISystem.Instance.armyAcademyUI.CurrentResearch = null;
            }
			ApplyResearch();
			if (Event_ResearchFinished != null)
			{
				Event_ResearchFinished();
			}
		}
	}

	/// <summary>
	/// This only raises ELevel or adds a missing skill. It never lowers a level or adds a skill
	/// twice.
	/// </summary>
	private void ApplyResearch()
	{
		if (AcademyData != null)
		{
			if (ResearchType == 1)
			{
				int tagetELevel = TargetELevel;
				if (Soldier.ELevel < tagetELevel)
				{
					Soldier.ELevel = tagetELevel;
				}
			}
			else if (ResearchType == 2)
			{
				int targetSkillId = TargetSoldierSkillId;
				if (!Soldier.OwnedSkillIdList.Contains(targetSkillId))
				{
					Soldier.AddOwnedSkill(targetSkillId);
				}
			}
		}
	}

	#region private methods
	private void RenewResearchName()
	{
		if (ResearchType == 1)
		{
			// The name pairs the previous stage with the target stage. A SoldierTransfer of 0
			// leaves the previous name empty.
			int preTransfer = AcademyData.SoldierTransfer - 1;
			String preTransferName = string.Empty;
            if (preTransfer >= 0)
		     	preTransferName = Soldier.simpleNameTextList[preTransfer];
			int transfer = AcademyData.SoldierTransfer;
			string transferName = string.Empty;
			transferName = Soldier.simpleNameTextList[transfer];
			mResearchName = string.Format(LocalizationTool.GetText("research_soldier_transfer_"), preTransferName, transferName);
		}
		else if (ResearchType == 2)
		{
			String skillName = LocalizationTool.GetText(string.Format("soldier_skill_name_{0}", TargetSoldierSkillId));
			mResearchName = string.Format(LocalizationTool.GetText("research_soldier_skill_"), skillName);
		}
		else
			mResearchName = "-";
	}
	#endregion
}
