/*
 * Pairs a Hero with a selection flag and fires the change event on every IsSelected assignment,
 * even one that leaves the value unchanged.
 */
using UnityEngine;

public class HeroChoosingIntermediate
{
    bool isSelected;
    Hero hero;

    public System.Action Event_SelectedState_Changed = delegate () { };

    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
            Event_SelectedState_Changed();
        }
    }
    public Hero Hero
    {
        get
        {
            return hero;
        }
        set
        {
            // Swapping heroes clears the old hero's back-reference before pointing the new hero at
            // this wrapper.
            if (hero != null)
            {
                hero.heroChoosingIntermediate = null;
            }
            hero = value;
            if (hero != null)
            {
                hero.heroChoosingIntermediate = this;
            }
        }
    }
}
