/*
 * The global using alias lets every file of the project name SLGSanGuo.DataClass.sfxClipName by
 * its short name. The enum lists the UI and gameplay sound effects; values run from 0 in
 * declaration order, with nothing as 0 and so the default value.
 */
global using sfxClipName = SLGSanGuo.DataClass.sfxClipName;

namespace SLGSanGuo.DataClass
{
    public enum sfxClipName
    {
        nothing,
        sfx_button_press,
        sfx_number_change,
        sfx_resource_collect,
        sfx_laohuji_roll,
        sfx_tax_1,
        sfx_tax_2,
        sfx_building,
        sfx_worker_confirm,
        sfx_soldier_confirm,
        sfx_levelup_city,
        sfx_levelup,
        sfx_levelup_hero,
        sfx_battle1_1,
        sfx_battle1_2,
        sfx_battle1_3,
        sfx_gain_hero,
        sfx_gain_resource,
        sfx_gain_nothing,
        sfx_skill_fire,
        sfx_skill_lightning,
        sfx_skill_wave,
        sfx_skill_rock,
        sfx_tiger_machine,
        sfx_score_rise,
        sfx_page_1,
        sfx_page_2,
        sfx_page_3,
        sfx_drop_1,
        sfx_card_appearing_1,
        sfx_card_appearing_2,
    }
}
