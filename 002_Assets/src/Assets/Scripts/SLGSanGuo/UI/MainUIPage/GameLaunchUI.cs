using UnityEngine;
using SLGSanGuo.DataClass;

/// <summary>
/// Holds references to the launch page and its loading content only.
/// </summary>
public class GameLaunchUI : MonoBehaviour {
	public GameObject pageObject;
	public GameObject loadingContent;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
