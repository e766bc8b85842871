using UnityEngine;

/// <summary>
/// Moves the sprite sideways by moveVectorX each frame and wraps it around at ±360 local units.
/// </summary>
public class CityBgCloud : MonoBehaviour {

	public float moveVectorX = 1;
	public int zIndex = 1;

	private UISprite sprite;

	// Use this for initialization
	void Start () 
	{
		sprite = this.GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 localPos = this.transform.localPosition;
		localPos += new Vector3(moveVectorX, 0, 0);
		this.transform.localPosition = localPos;

		if (moveVectorX > 0)
		{
			// It wraps only after the whole sprite has passed the edge. For example, a sprite 200
			// wide moving right wraps when x passes 460 and comes back at -460.
			if (localPos.x - sprite.width/2 > 360)
			{
				//End of Right Side , move back to Left Side
				localPos.x = -(sprite.width/2) - 360;
				this.transform.localPosition = localPos;
			}
		}
		else if (moveVectorX < 0)
		{
			if (localPos.x + sprite.width/2 < - 360)
			{
				//End of Left Side , move back to Right Side
				localPos.x = 360 +(sprite.width/2);
				this.transform.localPosition = localPos;
			}
		}
	}
}
