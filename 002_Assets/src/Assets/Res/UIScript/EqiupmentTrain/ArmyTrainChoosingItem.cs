/*
 * Shows one soldier type in the army-training picker: its image, name, level, and final attack,
 * defence and HP. Assigning Soldier moves the refresh handlers from the previous soldier's events
 * to the new one and redraws everything, so the row follows level, training and
 * Event_ELevel_Changed updates while assigned. Clicking the row passes the soldier to the training
 * UI.
 */
using UnityEngine;

public class ArmyTrainChoosingItem : MonoBehaviour
{
    public UISprite imageSprite;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel attackLabel;
    public UILabel defenceLabel;
    public UILabel hpLabel;
    public UILabel stateLabel;
    public TweenScale scaleTween;

    private Soldier soldier;
    public Soldier Soldier
    {
        set
        {
            // Unsubscribing first stops a replaced soldier from updating this row; assigning null
            // only detaches, and the labels keep their old text.
            if (soldier != null)
            {
                soldier.Event_Level_Changed -= UpdateLevelLabel;
                soldier.Event_Level_Changed -= UpdateProperty;
                soldier.Event_Training_Started -= UpdateState;
                soldier.Event_Training_Finished -= UpdateState;
                soldier.Event_ELevel_Changed -= UpdateAll;
            }
            soldier = value;
            if (soldier != null)
            {
                soldier.Event_Level_Changed += UpdateLevelLabel;
                soldier.Event_Level_Changed += UpdateProperty;
                soldier.Event_Training_Started += UpdateState;
                soldier.Event_Training_Finished += UpdateState;
                soldier.Event_ELevel_Changed += UpdateAll;
                UpdateAll();
            }
        }
        get
        {
            return soldier;
        }
    }

    /// <summary>
    /// Restarts the scale tween each time the row becomes active.
    /// </summary>
    private void OnEnable()
    {
        ResetAnimation();
    }

    /// <summary>
    /// The update methods read soldier without a null check, so they are safe to call only after a
    /// soldier has been assigned.
    /// </summary>
    public void UpdateAll()
    {
        UpdateSoldierImage();
        UpdateNameLabel();
        UpdateLevelLabel();
        UpdateProperty();
        UpdateState();
    }

    public void UpdateSoldierImage()
    {
        imageSprite.spriteName = soldier.SpriteNameText;
        imageSprite.MakePixelPerfect();
    }

    public void UpdateNameLabel()
    {
        nameLabel.text = soldier.NameText;
    }

    public void UpdateLevelLabel()
    {
        levelLabel.text = string.Format("{0}{1}", soldier.DisplayLevel.ToString(), TextManager.GetText("level"));
    }

    public void UpdateProperty()
    {
        attackLabel.text = soldier.FinalAttack.ToString();
        defenceLabel.text = soldier.FinalDefence.ToString();
        hpLabel.text = soldier.FinalHP.ToString();
    }

    public void UpdateState()
    {
    }

    public void ResetAnimation()
    {
        scaleTween.ResetToBeginning();
        scaleTween.enabled = true;
    }

    public void ItemOnClick()
    {
        UISystem.Instance.armyTrainChoosingUI.SetSoldierToArmyTrainingUI(this.Soldier);
    }
}
