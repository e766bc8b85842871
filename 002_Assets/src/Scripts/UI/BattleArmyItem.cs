/// <summary>
/// Battle army item.
/// </summary>
using UnityEngine;
using System.Collections.Generic;

public class BattleArmyItem : MonoBehaviour {
	public ActorJumpRun[] armys;
	public bool armyBack;
	/// <summary>
	/// Only stored and returned here.
	/// </summary>
	int pos = 0;
	Soldier mSoldier;
	public Dictionary<SkillVFX,VFXController> vfxs = new Dictionary<SkillVFX, VFXController>();
	bool run = true;
	/// <summary>
	/// Setting the value pushes it to every ActorJumpRun in the row.
	/// </summary>
	public bool Run{
		set{ 
			this.run = value;
			foreach(ActorJumpRun run in armys){
				run.Run = this.run;
			}
		} 

		get{ return this.run; }
	}

	public SoldierId SoldierId{
		get{ return mSoldier.Id; }
	}

	public Soldier Soldier{
		get{ return mSoldier; }
		// Copies the soldier's sprite name to every actor, so the value must not be null.
		set{
			mSoldier = value;
			foreach(ActorJumpRun run in armys){
				run.SpriteName = mSoldier.SpriteNameText;
			}
		}
	}

	public int Pos {
		get{ return this.pos; }
		set{
			this.pos = value;
		}
	}
	void Start () {
		this.Reset();
	}

	public void Reset(){
		armyBack = false;
		for(int i=0;i<armys.Length;i++){
			armys[i].Reset();
			// Even and odd actors get opposite offset directions and start at the bottom and top
			// of the jump, so neighbouring figures move out of phase.
			armys[i].OffsetFactor = i % 2 == 0?1:-1;
			armys[i].OffsetY = i % 2 == 0 ? 0 : ActorJumpRun.JUMP_Y_MAX;
		}
	}


	/// <summary>
	/// Attached skill effects follow the item's local position every frame.
	/// </summary>
	void Update(){
		foreach(KeyValuePair<SkillVFX,VFXController> item in vfxs){
			item.Value.transform.localPosition = this.transform.localPosition;
		}
	}

	/// <summary>
	/// Each effect is returned to VFXManager, then the dictionary is cleared, so a later call does
	/// not return the same instances again.
	/// </summary>
	public void ClearVFXs(){
		foreach(KeyValuePair<SkillVFX,VFXController> item in vfxs){
			VFXManager.GetInstance().CollectVFXInstance(item.Key,item.Value);
		}
		vfxs.Clear();
	}


}
