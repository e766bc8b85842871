/*
 * Counts golden-quality heroes toward a target, notifying the task again whenever the player hires
 * a famous hero.
 */
using System;

public class FamousHeroCountTaskWatcher: BaseTaskWatcher
{
    int mTargetCount;

    public FamousHeroCountTaskWatcher(int targetValue, Action taskProcessChangedCallback)
    {
        mTargetCount = targetValue;
        onTaskProcessChanged = taskProcessChangedCallback;
        Player.Instance.Event_HireFamousHero += OnHireFamousHero;
    }

    private void OnHireFamousHero(Hero hero)
    {
        onTaskProcessChanged();
    }

    /// <summary>
    /// Reads the golden entry of the shared quality tally; a missing key means none are owned, so
    /// progress is 0 rather than a failed lookup.
    /// </summary>
    public override int GetCurrentProcess()
    {
        if (!Hero.qualityNumberDict.ContainsKey((int)HeroQualityMask.HeroGolden))
            return 0;
        int count = (int)Hero.qualityNumberDict[(int)HeroQualityMask.HeroGolden];
        return count;
    }

    public override int GetTargetProcess()
    {
        return mTargetCount;
    }

    public override void RemoveEventAfterTaskComplete()
    {
        Player.Instance.Event_HireFamousHero -= OnHireFamousHero;
    }
}
