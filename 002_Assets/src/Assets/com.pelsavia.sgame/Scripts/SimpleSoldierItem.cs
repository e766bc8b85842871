/*
 * Clickable soldier thumbnail: assigning Soldier sets its sprite, size and name, and a click opens
 * the soldier description dialog.
 */
using UnityEngine;

public class SimpleSoldierItem : MonoBehaviour 
{
    public UISprite soldierSprite;
    public UILabel  nameLabel;
    
    private Soldier soldier;
    
    public Soldier Soldier
    {
        get 
        {
            return soldier;
        }
        
        set 
        {
            // The value must be non-null, since it is read at once.
            soldier = value;
            
            soldierSprite.spriteName = soldier.SpriteNameText;
            soldierSprite.MakePixelPerfect();
            
            nameLabel.text = soldier.NameText;
        }
    }
    
    void Start()
    {
    }
    
    void Update()
    {
    }
    
    void OnClick()
    {
        UISystem.ShowSoldierDescDialog(soldier);
    }
}
