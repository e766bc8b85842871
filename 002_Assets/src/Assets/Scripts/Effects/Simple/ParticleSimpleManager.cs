/*
 * Keeps one scene-wide instance that adopts other transforms as children, moves them to the world
 * origin and records them in a list. Every static helper except Instance reads the instance field
 * that Init sets, so those helpers fail until Awake has run. Init does its work only once per
 * component, whether Awake or Start reaches it first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleSimpleManager : MonoBehaviour
{
    private static ParticleSimpleManager instance = null;

    /// <summary>
    /// 获取单例
    /// </summary>
    public static ParticleSimpleManager Instance
    {
        get { return instance; }
    }

	public  static Transform Transform
	{
		get{ return instance.transform; }
	}

	public static void MoveObjectToMe(Transform t)
	{
		// The object is deactivated before it is reparented and reactivated afterwards, so its
		// disable and enable callbacks fire around the move.
		t.gameObject.SetActive(false);
		t.parent = Transform;
		t.position = Vector3.zero;
		instance.childTransformList.Add(t);
		t.gameObject.SetActive(true);
	}

	//将粒子从manager的列表中移除
	public static bool RemoveObjectFromList(Transform t)
	{
		if(instance.childTransformList.Contains(t))
		{
			instance.childTransformList.Remove(t);
			return true;
		}

		return false;
	}

	public GameObject layer;

	public static GameObject Layer
	{
		get{ return instance.layer; }
	}

	private bool isInited = false;

	private List<Transform> childTransformList = new List<Transform>();

	void Awake()
	{
		Init();
	}

	void Start()
	{
		Init();
	}

	public void Init()
	{
		if (!isInited)
		{
			transform.position = Vector3.zero;
			instance = this;
			isInited = true;
		}
	}
}
