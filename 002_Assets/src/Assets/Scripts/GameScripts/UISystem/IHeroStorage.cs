/*
 * Contract for a hero container: capacity, hero list, storage type and id, add and remove, and a
 * Comparison-shaped Sort.
 */
using System.Collections.Generic;

public interface IHeroStorage
{
    int MaxHeroCount { get; }
    IList<Hero> Heros { get; }
    HeroStorageType HeroStorageType { get; }
    int Id { get; }

    void AddHero(Hero whichHero);
    void RemoveHero(Hero whichHero);
    void SetHerosToList(List<Hero> whichList);
    int Sort(Hero a, Hero b);
}
