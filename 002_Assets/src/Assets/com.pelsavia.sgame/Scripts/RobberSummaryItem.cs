/*
 * Summary entry for one robber in a list: it shows an icon, a name and a number, holds the robber
 * and its list index, and toggles selector and defeated markers.
 */
using UnityEngine;

public class RobberSummaryItem : MonoBehaviour 
{
    public UISprite  sprite;
    public UILabel   nameLabel;
    public UILabel   numberLabel;
    public GameObject selector;
    public GameObject defeated;
    //private
    private int index;
    private Robber robber;
    
    public Robber Robber
    {
        get 
        {
            return robber;
        }
        set 
        {
            robber = value;
        }
    }
    
    public int Index
    {
        get 
        {
            return index;
        }
        set 
        {
            index = value;
        }
    }
    
    public string SpriteNameText
    {
        get 
        {
            return sprite.spriteName;
        }
        set 
        {
            sprite.spriteName = value;
        }
    }

    public string NameText
    {
        get 
        {
            return nameLabel.text;
        }
        set 
        {
            nameLabel.text = value;
        }
    }
    
    public string NumberText
    {
        get 
        {
            return numberLabel.text;
        }
        set 
        {
            numberLabel.text = value;
        }
    }
    
	void Start () {
	
	}
	
    
    /// <summary>
    /// Only toggles the marker object; the entry keeps no selected state of its own.
    /// </summary>
    public void Select(bool select)
    {
        selector.SetActive (select);
    }

    public void Defeated(bool defeat)
    {
       defeated.SetActive (defeat);   
    }

    /// <summary>
    /// A click always plays the button sound, but only an undefeated robber gets selected. Robber
    /// must be assigned before the first click.
    /// </summary>
    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if(!robber.defeated)
            Select(true);
    }
}
