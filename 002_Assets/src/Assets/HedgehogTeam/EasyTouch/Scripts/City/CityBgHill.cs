using UnityEngine;

/// <summary>
/// Only holds the hill sprite references. Its Start and Update do nothing.
/// </summary>
public class CityBgHill : MonoBehaviour {

	public UISprite[] hillSprites;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
