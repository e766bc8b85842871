/*
 * Shows a siege army unit: setting SoldierId builds a new Soldier for the linked BattleArmyItem,
 * and SetLeader picks which leader object is visible.
 */
using UnityEngine;


public class AttackCityArmy : MonoBehaviour
{
    public GameObject[] leaders;
    public BattleArmyItem battleArmyItem;

    public SoldierId SoldierId
    {
        get { return battleArmyItem.SoldierId; }
        set
        {
            Soldier soldier = new Soldier(value, true);
            battleArmyItem.Soldier = soldier;
            RandomLeader();
        }
    }

    public void SetLeader(ACArmyLeader armyLeader)
    {
        // Expects at least four leaders, with armyLeader's numeric value as an index into them;
        // all four are hidden first, so only the chosen one stays active.
        for (int i = 0; i < 4; i++)
        {
            leaders[i].SetActive(false);
        }
        leaders[(int)armyLeader].SetActive(true);
    }

    public void RandomLeader()
    {
       
    }

    private void Start()
    {
        RandomLeader();
    }





}
