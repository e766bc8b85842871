/*
 * Plain data holder for a preset troop: values sid, num and pos, plus a hero list created with an
 * initial capacity of four.
 */
using System.Collections.Generic;

public class SetPreTroopData
{
    public int sid;
    public int num;
    public int pos;                                     //系位
    public List<Hero> heros = new List<Hero>(4);
}
