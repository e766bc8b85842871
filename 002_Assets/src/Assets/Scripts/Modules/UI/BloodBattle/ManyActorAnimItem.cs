/*
 * Fills a crowd of soldier sprites with randomly chosen soldier images at 35% scale, each with a
 * shadow that follows it. Start picks one random image per slot from either the foot-soldier list
 * or the full list. SetPosition places a sprite and puts its shadow 12 units below it. InitAnim
 * and UpdateAnim form a separate frame-cycling animation over spriteNames, which sets every sprite
 * to the same frame on each tick.
 */
using UnityEngine;

public class ManyActorAnimItem : MonoBehaviour {
    

    #region Public Api
    #endregion
    #region MonoBehaviour功能函数

    // Use this for initialization
    void Start()
    {
        InitSprite();
    }

    void InitSprite()
    {
        string[] soldierSprNames = allSoldierSprNames;
        if (onlyFootSoldier)
            soldierSprNames = footSoldierSprNames;
        // sprites and shadows are paired by index, so shadows needs at least as many entries as
        // sprites.
        for (int i = 0; i < sprites.Length; i++)
        {
            UISprite sprite = sprites[i];
            sprite.spriteName = soldierSprNames[
                GOLib.Tool.RandomTool.IntRange(0, soldierSprNames.Length - 1)];
            sprite.MakePixelPerfect();
            // The 35% scale is applied after MakePixelPerfect, so the native-size sprite is
            // shrunk.
            sprite.gameObject.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);

            shadows[i].MakePixelPerfect();
        }


    }

    void InitAnim()
    {
        deltaT = 0;
        // A non-positive frame rate is replaced with 10. Otherwise interval is 1/frame, so 15
        // gives about 0.067 seconds.
        if (frame <= 0)
        {
            frame = 10;
        }
        else
        {
            interval = 1.0f / frame;
        }
    }

    void Update()
    {
    }
    #endregion
    #region Public API
    public void SetPosition(int i, Vector3 pos)
    {
        sprites[i].transform.localPosition = pos;
        // The shadow keeps the sprite's x and z and sits 12 units lower in y.
        shadows[i].transform.localPosition = new Vector3(pos.x, pos.y - 12, pos.z);
    }

    #endregion
    #region Private Fields

    public UISprite[] sprites;
    public UISprite[] shadows;
    public string[] spriteNames;

    public int frame = 15;

    int index = 0;

    float deltaT = 0f;


    float interval = 0.0f;

    public bool onlyFootSoldier = true;

    string[] allSoldierSprNames = new string[] { 
    "soldier_1001", "soldier_1002", "soldier_1003",
    "soldier_2001", "soldier_2004", "soldier_2005",
    "soldier_3001", "soldier_3004"};

    string[] footSoldierSprNames = new string[] { 
    "soldier_1001", "soldier_1002", "soldier_1003",
    "soldier_2004", "soldier_2005",
    "soldier_3004"};

	#endregion

	void UpdateAnim()
	{
		deltaT = deltaT + Time.deltaTime;

		// Resetting deltaT to 0 drops any time past interval, so ticks never catch up after a slow
		// frame.
		if(deltaT >= interval)
		{ 
			deltaT = 0;

			index++;

			// index wraps to 0 after the last name, which loops the animation.
			if(index >= spriteNames.Length)
			{
				index = 0;
			}

			foreach (UISprite sprite in sprites)
			{
				sprite.spriteName = spriteNames[index];
				sprite.MakePixelPerfect();
				sprite.gameObject.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
			}
		}
		
	}
}
