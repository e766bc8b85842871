/*
 * Only the first hero of the list is used. If that hero is already the team's current hero,
 * nothing is sent. Otherwise the current hero, if any, quits first, and the wanted hero joins from
 * the quit callback. Every path ends in Finish, which compares the wanted list with the team's
 * heroes.
 */
using System;
using System.Collections.Generic;
using SimpleJson;

public class SingleFamilyTeamDispatchTask : BaseDispatchTask
{
    private List<Hero> mHeroList = new List<Hero>();
    private Action<List<Hero>> mFinishCallback;

    public SingleFamilyTeamDispatchTask(List<Hero> heroList)
    {
        if (heroList != null)
            mHeroList.AddRange(heroList);
    }

    public override void Run(Action<List<Hero>> finishCallback)
    {
        mFinishCallback = finishCallback;

        Hero currentHero = GameSystem.MyFamilyTeamStorage.CurrentHero;
        Hero wantedHero = mHeroList.Count > 0 ? mHeroList[0] : null;

        // An empty list with no current hero also matches here, since both are null, so nothing is
        // sent.
        if (currentHero == wantedHero)
        {
            Finish();
        }
        else if (currentHero != null)
        {
            // a hero in a running or finished team cannot leave it
            if (currentHero.State == HeroState.FamilyTeamProcess || currentHero.State == HeroState.FamilyTeamFinished)
            {
                Finish();
                return;
            }

            UISystem.Instance.familyUI.QuitTeam(QuitTeamCallback);
        }
        else
        {
            JoinTeam(wantedHero);
        }
    }

    private void QuitTeamCallback(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK && mHeroList.Count > 0)
        {
            JoinTeam(mHeroList[0]);
        }
        else
        {
            Finish();
        }
    }

    private void JoinTeam(Hero whichHero)
    {
        UISystem.Instance.familyUI.JoinTeam(whichHero, (data, flag) => Finish());
    }

    private void Finish()
    {
        Action<List<Hero>> callback = mFinishCallback;
        // The callback is cleared first, so it runs at most once for each Run even if Finish is
        // reached twice.
        mFinishCallback = null;
        if (callback != null)
            callback(GetFailedHeros(mHeroList, GameSystem.MyFamilyTeamStorage.Heros));
    }
}
