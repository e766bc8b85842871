/*
 * Chooses which screen a task's shortcut opens, keyed by the jump code rather than the target
 * type. Only the building jump uses the target id.
 */
using UnityEngine;

public class TaskJumperCreator
{
    public static BaseTaskJumper CreateTaskJumper(int pTargetType, int pTargetId, int pJump)
    {
        BaseTaskJumper taskJumper = null;
        switch (pJump)
        {
            // Code 0 still returns an object, one whose Jump does nothing.
            case 0:
                taskJumper = new NoJumper();
                break;
            case 1:
                taskJumper = new BuildingJumper(pTargetId);
                break;
            case 2:
                taskJumper = new HeroJumper();
                break;
            case 3:
                taskJumper = new ArmyTrainJumper();
                break;
            case 4:
                taskJumper = new WorkshopJumper();
                break;
            case 5:
                taskJumper = new VassalJumper();
                break;
            case 6:
                taskJumper = new CityDetailJumper();
                break;
            case 7:
                taskJumper = new FamilyJumper();
                break;
            case 8:
                taskJumper = new ProduceJumper();
                break;
            // Codes 9 and 10 both open the army screen.
            case 9:
                taskJumper = new BattleJumper();
                break;
            case 10:
                taskJumper = new BattleJumper();
                break;
            // Codes outside 0 to 10 yield null, so callers must check the result before calling
            // Jump.
            default:
                break;
        }
        return taskJumper;
    }
}
