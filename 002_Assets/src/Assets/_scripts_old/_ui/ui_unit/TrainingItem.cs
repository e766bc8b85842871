/*
 * Binds a Soldier to a title label and a sprite. The setter detaches the previous soldier's back
 * reference and handlers, then links the new one, redraws and subscribes. Level changes redraw the
 * title and ELevel changes redraw both. Assigning null only detaches.
 */
using UnityEngine;
using GOLib.Tool;

public class TrainingItem : MonoBehaviour
{
    public UILabel titleLabel;

    public UISprite soldierSprite;

    private Soldier soldier;
    public Soldier Soldier
    {
        get
        {
            return soldier;
        }
        set
        {
            if (soldier != null)
            {
                soldier.TrainingItem = null;
                // Unsubscribing keeps an old soldier from redrawing this item after it is
                // reassigned.
                soldier.Event_Level_Changed -= UpdateTitleLabel;
                soldier.Event_ELevel_Changed -= UpdateAll;
            }

            soldier = value;

            if (soldier != null)
            {
                soldier.TrainingItem = this;
                UpdateAll();
                soldier.Event_Level_Changed += UpdateTitleLabel;
                soldier.Event_ELevel_Changed += UpdateAll;
            }
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateTitleLabel()
    {
        // Needs a non-null Soldier; the localized level_ format takes the level as {0}.
        titleLabel.text = string.Format("{0}{1}", Soldier.NameText, (string.Format(LocalizationTool.GetText("level_"), Soldier.Level)));
    }

    public void UpdateSoldierSprite()
    {
        soldierSprite.spriteName = Soldier.SpriteNameText;
        soldierSprite.MakePixelPerfect();
    }

    public void UpdateAll()
    {
        UpdateTitleLabel();
        UpdateSoldierSprite();
    }
}
