/// <summary>
/// Names of NPC voice clips; the numbered xiaochan entries skip 2 and 8, and values run from 0 in
/// order.
/// </summary>
public enum npcClipName
{
    sound_npc_xiaochan_1,
    sound_npc_xiaochan_3,
    sound_npc_xiaochan_4,
    sound_npc_xiaochan_5,
    sound_npc_xiaochan_6,
    sound_npc_xiaochan_7,
    sound_npc_xiaochan_9,
    sound_npc_xiaochan_10,
    sound_npc_xiaochan_11,
    sound_npc_caocao,
    sound_npc_liubei,
    sound_npc_sunjian,
    sound_npc_zhangjiao,
}
