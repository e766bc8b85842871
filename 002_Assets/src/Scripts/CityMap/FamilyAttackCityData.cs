/*
 * Holds a city id and an integer type, both set by the constructor.
 */
using UnityEngine;

public class FamilyAttackCityData
{
    public int cityId;
    public int type;

    public FamilyAttackCityData(int pCityId, int pType)
    {
        this.cityId = pCityId;
        this.type = pType;
    }
}
