/*
 * Loads skill and building effect prefabs from Resources in Start and hands out VFXController
 * instances of them for playback. Skill effects are pooled: PlayVFX takes an inactive instance
 * from the per-type queue (or makes a new one under VFXContainer), then scales, activates, plays
 * and positions it, and the caller returns it with CollectVFXInstance. Building effects get one
 * instance per type, made in Start and tied to the caller's parent on first play. At most one
 * building effect stays visible, because each PlayBuildingVFX hides the one played before it.
 * Awake publishes the component through the static instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 显示特效的资源管理器，所有特效都是用这个类来加载和管理的.
/// </summary>
public class VFXManager : MonoBehaviour
{
	/// <summary>
	/// Counts the names in the SkillVFX enum once, at class load; two names sharing one value are
	/// both counted.
	/// </summary>
	public static readonly int VFX_PREFAB_TOTAL_COUNT=System.Enum.GetNames(typeof(SkillVFX)).Length;
	/// <summary>
	/// Used as the starting capacity of vfxBuildingDict.
	/// </summary>
	public static readonly int VFX_BUILDING_COUNT=System.Enum.GetNames(typeof(BuildingVFX)).Length;
	
	/// <summary>
	/// Assigned in Awake, so if more than one manager wakes, the last one wins.
	/// </summary>
	public static VFXManager instance;
	/// <summary>
	/// Parent of every instance made through NGUITools.AddChild; it must be assigned before Start,
	/// which already creates the building instances under it.
	/// </summary>
	public GameObject VFXContainer;
	
	/// <summary>
	/// Idle skill effect instances, queued by type; keys exist only for the types registered in
	/// Start, so any other SkillVFX value throws KeyNotFoundException in GetVFXInstance or
	/// CollectVFXInstance.
	/// </summary>
	private Dictionary<SkillVFX, Queue<VFXController>> vfxPoolDict=new Dictionary<SkillVFX, Queue<VFXController>>();
	private Dictionary<SkillVFX, GameObject> vfxPrefabs=new Dictionary<SkillVFX, GameObject>();
	
	private Dictionary<BuildingVFX, Queue<VFXController>> vfxBuildingDict=new Dictionary<BuildingVFX, Queue<VFXController>>(VFX_BUILDING_COUNT);
	private Dictionary<BuildingVFX, GameObject> vfxBuildingPrefabs=new Dictionary<BuildingVFX, GameObject>();
	
	/// <summary>
	/// Once a building type has been played, its instance stays here and is reused on every later
	/// call; it never goes back to vfxBuildingDict.
	/// </summary>
	private Dictionary<BuildingVFX,VFXController> mUsedVFXControllerDict = new Dictionary<BuildingVFX, VFXController>();
	
	/// <summary>
	/// Holds at most one entry, the building effect now shown, because PlayBuildingVFX dequeues and
	/// hides the old one before enqueueing the new one.
	/// </summary>
	private Queue<VFXController> mPlayedVFXControllerQueue = new Queue<VFXController>(4);

	
	/// <summary>
	/// Public statics ordered back &lt; mid &lt; front; GetVFXInstance applies VFXRenderQueueFront
	/// to newly made skill instances.
	/// </summary>
	public static int VFXRenderQueueBack = 3150;
	
	public static int VFXRenderQueueMid = 3155;
	
	public static int VFXRenderQueueFront = 3160;

	
	public static VFXManager GetInstance()
	{
		return instance;
	}
	
	void Awake() {
		instance=this;
	}

	void Start () {		
		// A missing resource path makes the cast yield null, which is stored here instead of
		// failing now; adding the same key twice throws ArgumentException.
		vfxPrefabs.Add(SkillVFX.buff, Resources.Load("FX/fx_moshou/FX_jichutexiao/hudungjtisheng") as GameObject);
		vfxPrefabs.Add(SkillVFX.swordBuff, Resources.Load("FX/fx_moshou/FX_jichutexiao/gongjitisheng") as GameObject);
		vfxPrefabs.Add(SkillVFX.shieldBuff, Resources.Load("FX/fx_moshou/FX_jichutexiao/huduntisheng") as GameObject);
		vfxPrefabs.Add(SkillVFX.debuff, Resources.Load("FX/fx_moshou/FX_jichutexiao/hudungongjixiajiang") as GameObject);
		vfxPrefabs.Add(SkillVFX.swordDebuff, Resources.Load("FX/fx_moshou/FX_jichutexiao/gongjixiajiang") as GameObject);
		vfxPrefabs.Add(SkillVFX.shieldDebuff, Resources.Load("FX/fx_moshou/FX_jichutexiao/hudunixiajiang") as GameObject);
		vfxPrefabs.Add(SkillVFX.xuanYun, Resources.Load("FX/BattleFieldVFX/fx_xuanyun/fx_xuanyun") as GameObject);
		vfxPrefabs.Add(SkillVFX.zuZhou, Resources.Load("FX/BattleFieldVFX/fx_zuzhou/fx_zuzhou") as GameObject);
		vfxPrefabs.Add(SkillVFX.zhuFu, Resources.Load("FX/BattleFieldVFX/fx_zhufu/fx_zhufu") as GameObject);
		vfxPrefabs.Add(SkillVFX.respawn, Resources.Load("FX/BattleFieldVFX/fx_jiaxue/fx_jiaxue") as GameObject);
		vfxPrefabs.Add(SkillVFX.magicShield, Resources.Load("FX/BattleFieldVFX/fx_hudun/fx_hudun") as GameObject);
		
		
		// Each skill type starts with an empty queue, so no instance exists until its first play.
		foreach (KeyValuePair<SkillVFX, GameObject> kvp in vfxPrefabs) {
			vfxPoolDict.Add(kvp.Key, new Queue<VFXController>(1));
		}
		
		//type1-1 部落
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1001, Resources.Load("FX_Building/TeXiao/buluo") as GameObject);
		//type1-2 钢铁
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1002, Resources.Load("FX_Building/TeXiao/niao") as GameObject);
		//type1-3 魔法
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1003, Resources.Load("FX_Building/TeXiao/mofang") as GameObject);
		//type1-6 武校
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1006, Resources.Load("FX_Building/TeXiao/wuyi") as GameObject);
		//type1-7 猎场
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1007, Resources.Load("FX_Building/TeXiao/liechang") as GameObject);
		//type1-10 贴铺
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1010, Resources.Load("FX_Building/TeXiao/tiepu") as GameObject);		
		//type1-11 娘酒场
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1011, Resources.Load("FX_Building/TeXiao/niangjiuchang") as GameObject);
		//type2-1 金矿
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1201, Resources.Load("FX_Building/TeXiao/jinkuang") as GameObject);
		//type2-6 宝石矿
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1206, Resources.Load("FX_Building/TeXiao/baoshikuang") as GameObject);
		//type2-8 制练场
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1208, Resources.Load("FX_Building/TeXiao/zhilianchang") as GameObject);		
		//type3-4 灵木林
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1304, Resources.Load("FX_Building/TeXiao/lingmulin") as GameObject);				
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1202, Resources.Load("FX_Building/TeXiao/hudie") as GameObject);
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1207, Resources.Load("FX_Building/TeXiao/tutengzhu") as GameObject);
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1209, Resources.Load("FX_Building/TeXiao/jianta") as GameObject);
		//type3-8 傲劲旅
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1308, Resources.Load("FX_Building/TeXiao/aojinlu") as GameObject);
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1205, Resources.Load("FX_Building/TeXiao/caifengbu") as GameObject);
		//type1-4 法母场
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1004, Resources.Load("FX_Building/TeXiao/famuchang") as GameObject);
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1301, Resources.Load("FX_Building/TeXiao/feitingta") as GameObject);
		//type1-8 矿山
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1008, Resources.Load("FX_Building/TeXiao/kuangshan") as GameObject);		
		//type3-5 木银炉
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1305, Resources.Load("FX_Building/TeXiao/miyinlu") as GameObject);
		//type3-7 神木林
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1307, Resources.Load("FX_Building/TeXiao/shenmulin") as GameObject);
		//type1-9 致癖哮屋
		vfxBuildingPrefabs.Add(BuildingVFX.Building_VFX_1009, Resources.Load("FX_Building/TeXiao/zhipixioawu") as GameObject);		
		
		foreach (KeyValuePair<BuildingVFX, GameObject> kvp in vfxBuildingPrefabs) {
			vfxBuildingDict.Add(kvp.Key, new Queue<VFXController>(1));
		}
		
		// The queues were just created empty, so the count check always passes here and each
		// building type gets exactly one inactive instance ready for its first play.
		foreach (KeyValuePair<BuildingVFX, Queue<VFXController>> kvp in vfxBuildingDict)
		{
			if(vfxBuildingDict[kvp.Key].Count==0)
			{
				// The prefab must carry a VFXController on its root, because the result is used
				// straight away.
				VFXController vfx=NGUITools.AddChild(VFXContainer,vfxBuildingPrefabs[kvp.Key]).GetComponent<VFXController>();
				vfx.gameObject.SetActive(false);
				kvp.Value.Enqueue(vfx);
			}
		}
	}
	
	/**
	 * 这是playGameSence切换场景的清理操作
	 * 
	 */	
	public void Clear()
	{
		
	}
	
	/// <summary>
	/// 根据传入条件在指定位置播放一个游戏视觉特效.
	/// </summary>
	/// <param name='vfx'>
	/// 对应一个需要播放的特效.
	/// </param>
	/// <param name='pos'>
	/// Pos.
	/// </param>
	/// <param name='isFliped'>
	/// Is fliped.
	/// </param>
	/// <param name='xScale'>
	/// X scale.
	/// </param>
	/// <param name='yScale'>
	/// Yscale.
	/// </param>
	public VFXController PlayVFX(SkillVFX vfx, Vector3 pos, bool isFliped=false, float xScale=1, float yScale=1)
	{
		// A pooled instance keeps its old localPosition until the position is set below.
		VFXController vfxObj=GetVFXInstance(vfx);

		vfxObj.gameObject.transform.localScale = new Vector3(xScale, yScale, 1);
		vfxObj.gameObject.SetActive(true);
		vfxObj.Play();
		// Position is local to the instance's parent, which is VFXContainer unless the caller
		// moved it.
		vfxObj.gameObject.transform.localPosition = pos;
		
		// The caller must return the instance via CollectVFXInstance with the same SkillVFX;
		// otherwise it stays active and the next play creates another one.
		return vfxObj;
	}
	
	public VFXController PlayBuildingVFX(BuildingVFX vfx, Transform parent, Vector3 pos, bool isFliped=false, float xScale=1, float yScale=1)
	{
		VFXController vfxObj=null;
		
		// The first call for a type takes the instance pre-made in Start and applies parent, scale
		// and position. A second call for the same type reuses the instance and ignores the new
		// parent, scale and position.
		if(mUsedVFXControllerDict.ContainsKey(vfx))
		{
			vfxObj = mUsedVFXControllerDict[vfx];
		}
		else
		{
			vfxObj=GetBuildingVFXInstance(vfx);
			mUsedVFXControllerDict.Add(vfx,vfxObj);
			vfxObj.transform.parent = parent;
			vfxObj.gameObject.transform.localScale = new Vector3(xScale, yScale, 1);
			vfxObj.gameObject.transform.localPosition = pos;
			
			// ParticleToParentExtend is optional; when present, it is given the same parent.
			ParticleToParentExtend pte = vfxObj.GetComponent<ParticleToParentExtend>();
		
			if(pte != null)
			{
				pte.ParentTransform = parent;
			}
		}
		
		
		//播放新特效前，隐藏之前播放的特效
		if(mPlayedVFXControllerQueue.Count>0)
		{
			VFXController tVFX = mPlayedVFXControllerQueue.Dequeue();
			tVFX.gameObject.SetActive(false);
		}
		vfxObj.gameObject.SetActive(true);
		vfxObj.Play();
		mPlayedVFXControllerQueue.Enqueue(vfxObj);
		
		return vfxObj;
	}
	/// <summary>
	/// 隐藏特效对象并回收到对象池中
	/// </summary>
	/// <param name='vfxId'>
	/// Vfx identifier.
	/// </param>
	/// <param name='vfxObj'>
	/// Vfx object.
	/// </param>
	public void CollectVFXInstance(SkillVFX vfxId, VFXController vfxObj)
	{
		// A null instance is ignored. The queue does not check for duplicates, so collecting one
		// instance twice puts it in the pool twice.
		if(vfxObj != null)
		{
			vfxObj.gameObject.SetActive(false);
			
			vfxPoolDict[vfxId].Enqueue(vfxObj);
		}
	}
	
	private VFXController GetVFXInstance(SkillVFX vfxId)
	{
		// An empty queue means every instance of this type is in use, so a new one is created.
		if(vfxPoolDict[vfxId].Count>0)
		{
			return vfxPoolDict[vfxId].Dequeue();
		}
		else
		{
			VFXController vfx=NGUITools.AddChild(VFXContainer,vfxPrefabs[vfxId]).GetComponent<VFXController>();
			SetVFXRenderQueue(vfx,VFXRenderQueueFront);
			return vfx;	
		}	
	}
	
	
	private VFXController GetBuildingVFXInstance(BuildingVFX vfxId)
	{
		// Start puts one instance in each queue and PlayBuildingVFX calls this at most once per
		// type, so the queue is normally non-empty here.
		if(vfxBuildingDict[vfxId].Count>0)
		{
			return vfxBuildingDict[vfxId].Dequeue();
		}
		else
		{
			Debug.Log("vfxId: " + vfxId);
			// Unlike GetVFXInstance, no render queue setup is done for building instances.
			VFXController vfx = NGUITools.AddChild(VFXContainer, vfxBuildingPrefabs[vfxId]).GetComponent<VFXController>();
			
			return vfx;	
		}	
	}
	
	
	/// <summary>
	/// Null input returns at once. Otherwise it looks for an NGUISetRenderQueue on the object or
	/// its children; if there is none, it adds one to the root with UsedSharedMaterial set to
	/// false.
	/// </summary>
	public static void SetVFXRenderQueue (VFXController vfxController,int renderQueue)
	{	
		if(vfxController == null)
		{
			return;
		}
		
		NGUISetRenderQueue mMeshRenderers = vfxController.GetComponentInChildren<NGUISetRenderQueue>();
		if (mMeshRenderers == null)
		{
			 mMeshRenderers = vfxController.gameObject.AddComponent<NGUISetRenderQueue>();
			mMeshRenderers.UsedSharedMaterial = false;
			
		}
		
	}
}
