/*
 * Represents one state on the world map. The open, declared and my-family flags are held as the
 * active state of child objects, and whether the player lives there is held as the sprite tint.
 */
using UnityEngine;
using SLGSanGuo.DataClass;

public class StateItem : MonoBehaviour
{
    public int stateId;

    public UISprite stateSprite;
    public GameObject openFlag;
    public GameObject myDeclareFlag;

    public FamilyIconContent myFamilyIconContent;
    
    private static UnityEngine.Color32 myCityStateCol = new UnityEngine.Color32(255, 150, 0, 255);

    void Start()
    {
    }


    public bool IsMyLocateState
    {
        get
        {
            // True only when the sprite carries the exact orange tint (255, 150, 0, 255).
            return stateSprite.color == myCityStateCol;
        }
        set
        {
        }
    }

    public bool IsMyFamilyCityState
    {
        get
        {
            return myFamilyIconContent.gameObject.activeSelf;
        }
        set
        {
            // Showing the family icon also reloads it from the player's family data.
            myFamilyIconContent.gameObject.SetActive(value);
            if (value)
            {
                SetMyFamilyIconContent();
            }
        }
    }

    public bool IsOpenState
    {
        get
        {
            return openFlag.activeSelf;
        }
        set
        {
            openFlag.SetActive(value);
        }
    }

    public bool IsMyDeclareState
    {
        get
        {
            return myDeclareFlag.activeSelf;
        }
        set
        {
            myDeclareFlag.SetActive(value);
        }
    }

    #region UI interactive callback function
    public void SetMyFamilyIconContent()
    {
        // Without a family, the icon keeps whatever it showed before.
        if (Player.Family != null)
        {
            myFamilyIconContent.Reset(Player.Family.FamilyIconId, Player.Family.FamilyIconOutlineId, Player.Family.FamilyIconString);
        }
    }
    #endregion

    // Update is called once per frame
    void Update()
    {

    }
}
