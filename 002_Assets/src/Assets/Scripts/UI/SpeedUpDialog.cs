/*
 * Drives a dialog for choosing how many movement acceleration props to spend on an attacking army.
 * Refresh binds the army item, resets the chosen count and wires the adjust control once. The
 * control's transformed event then feeds AmountChangeHandler, which asks the army item whether the
 * new count would pass its limit before it accepts the count and updates the count,
 * remaining-stock and arrival-time labels.
 */
using System;
using GOLib;
using UnityEngine;

public class SpeedUpDialog : FixedDialog {
    public Action Event_OnClick;
    public AdjustNumberControl adjustNumberControl;
    public UILabel speedUpItemLabel;
    public UILabel numberLabel;
    private bool isInited = false;

    private AttackCityArmyItem currentAttackCityArmyItem;
    /// <summary>
    /// Number of props chosen. Refresh resets it, and AmountChangeHandler moves it by the control's
    /// step.
    /// </summary>
    public int useCount = 1;

    public SpeedUpDialog() {
    }

    public void Refresh(AttackCityArmyItem item) {
        if(!isInited) {
            InitAdjustNumberControl();
            isInited = true;
        }

        // Starts at one prop when any are owned, else zero. With 5 owned, the stock label below
        // reads 4.
        if(GameSystem.Props[PropId.MovingAccelerationProp].PropCount > 0) {
            useCount = 1;
        }
        else {
            useCount = 0;
        }

        numberLabel.text = useCount.ToString();

        currentAttackCityArmyItem = item;
        bool overLimit;
        // The arrival text here is computed for one prop, whatever useCount became.
        contentLabel.text = currentAttackCityArmyItem.ExpectArriveTime(1, out overLimit);
        speedUpItemLabel.text = (GameSystem.Props[PropId.MovingAccelerationProp].PropCount - useCount).ToString();
    }

    private void InitAdjustNumberControl() {
        adjustNumberControl.inputList.Clear();
        adjustNumberControl.outputList.Clear();
        adjustNumberControl.Event_Alert = delegate(AlertMsg msg, object obj) {
        };
        adjustNumberControl.Event_Transformed = delegate(int amount) {
        };
        AdjustUnit propUnit = new AdjustUnit();
        propUnit.unitObject = GameSystem.Props[PropId.MovingAccelerationProp];
        propUnit.getCurrentAmount = delegate(object obj) {
            return (obj as Prop).PropCount;
        };
        propUnit.getLowerLimit = delegate(object obj) {
            return 0;
        };
        propUnit.rate = 1;
        adjustNumberControl.inputList.Add(propUnit);

        AdjustUnit unitUnit = new AdjustUnit();
        // The boxed int is a snapshot, but getCurrentAmount reads the live field, so the control
        // sees later changes to useCount.
        unitUnit.unitObject = useCount;
        unitUnit.getCurrentAmount = delegate(object obj) {
            return useCount;
        };
        unitUnit.getUpperLimit = delegate(object obj) {
            return GameSystem.Props[PropId.MovingAccelerationProp].PropCount;
        };
        unitUnit.getLowerLimit = delegate(object obj) {
            return 0;
        };
        adjustNumberControl.outputList.Add(unitUnit);

        adjustNumberControl.Event_Transformed += AmountChangeHandler;
    }

    private void AmountChangeHandler(int amount) {
        if(GameSystem.Props[PropId.MovingAccelerationProp].PropCount <= 0) {
            return;
        }
        // Rejects any step that would take the chosen count below one.
        if(useCount + amount < 1)
            return;
        // The limit check uses one fewer than the proposed count. With useCount 2 and amount +1 it
        // tests 2, and if overLimit stays false the count becomes 3.
        int testUseCount = useCount + amount - 1;
        bool overLimit;
        currentAttackCityArmyItem.ExpectArriveTime(testUseCount, out overLimit);
        if(!overLimit) {
            useCount += amount;

            numberLabel.text = useCount.ToString();
            speedUpItemLabel.text = (GameSystem.Props[PropId.MovingAccelerationProp].PropCount - useCount).ToString();
            contentLabel.text = currentAttackCityArmyItem.ExpectArriveTime(useCount, out overLimit);
        }
    }

    public override void YesButtonOnClick() {
        base.YesButtonOnClick();
    }

    public void OnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if(Event_OnClick != null) {
            Event_OnClick();
        }
    }
}
