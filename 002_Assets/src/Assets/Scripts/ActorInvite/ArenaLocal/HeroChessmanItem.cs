/*
 * Dresses a chessman piece for a hero by loading its image, tinting the glow and circle by
 * quality, and enabling one of two style objects.
 */
using UnityEngine;

public class HeroChessmanItem : MonoBehaviour
{
    public UITexture heroTexture;
    public UIWidget glowTexture;
    public UIWidget magicCircleTexture;
    public GameObject styleObject1;
    public GameObject styleObject2;

    Hero mHero;

    public void Reset(Hero hero)
    {
        mHero = hero;
        // A null hero is stored, but the previous visuals stay in place.
        if (mHero != null)
        {
            Hero.LoadHeroImagePositioned(hero.SpriteNameText, heroTexture, false, 1.0f);
            // Qualities 1 to 4 map to COLOR_C, COLOR_B, COLOR_A and COLOR_S; any other value keeps
            // the current tints.
            switch (hero.HeroData.Quality)
            {
                case 1:
                    glowTexture.color = Constant.COLOR_C;
                    magicCircleTexture.color = Constant.COLOR_C;
                    break;
                case 2:
                    glowTexture.color = Constant.COLOR_B;
                    magicCircleTexture.color = Constant.COLOR_B;
                    break;
                case 3:
                    glowTexture.color = Constant.COLOR_A;
                    magicCircleTexture.color = Constant.COLOR_A;
                    break;
                case 4:
                    glowTexture.color = Constant.COLOR_S;
                    magicCircleTexture.color = Constant.COLOR_S;
                    break;

            }

            // A tie between Force and Wisdom selects style 1; style 2 reads the activeSelf just
            // set, so exactly one is active.
            styleObject1.SetActive(hero.HeroData.Force >= hero.HeroData.Wisdom);
            styleObject2.SetActive(!styleObject1.activeSelf);
        }
    }
}
