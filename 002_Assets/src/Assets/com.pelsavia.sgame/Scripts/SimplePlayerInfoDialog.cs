/*
 * Dialog showing another player's head icon, name, rank, VIP level and family. SetContent stores
 * the PlayerInfo and redraws every part. The chat and blacklist buttons then act on that stored
 * player and close the dialog first.
 */
using UnityEngine;

public class SimplePlayerInfoDialog : FixedDialog 
{
    public HeadIconForScaleItem headIconItem;

    public UILabel   playerNameLabel;
    
    public UILabel   socialPositionLabel;

    public UILabel   vipLabel;

    public UILabel   playerFamilyLabel;
    
    private PlayerInfo mPlayerInfo;
    
    public void SetContent(PlayerInfo playerInfo)
    {
        // A null info is ignored, and the previous content stays on screen.
        if(playerInfo == null)
        {
            return;    
        }
        
        mPlayerInfo = playerInfo;
        
        UpdateAll();
    }
    
    private void UpdateAll()
    {
        UpdateHeadIcon();
        UpdatePlayerName();
        UpdatePlayerClassInfo();
        UpdatePlayerFamilyInfo();
    }
    
    private void UpdateHeadIcon()
    {
        headIconItem.HeadIconId = mPlayerInfo.playerIconId;
    }
    
    private void UpdatePlayerName()
    {
        playerNameLabel.text = mPlayerInfo.playerName;
    }
    
    private void UpdatePlayerClassInfo()
    {
        // Keys are built from the numbers: city level 3 reads position_rank_3, and VIP 0 reads
        // vip_rank_0.
        socialPositionLabel.text = LocalizationTool.GetText("position_rank_" + mPlayerInfo.cityLevel);
        vipLabel.text            = LocalizationTool.GetText("vip_rank_" + mPlayerInfo.vip);
        
        // Any VIP level above 0 gets a light label color, and level 0 gets a dark red one.
        if(mPlayerInfo.vip > 0)
        {
            vipLabel.color = new Color(0.909804f, 0.8666667f, 0.94902f);
        }
        else
        {
            vipLabel.color = new Color(0.73333335f, 0, 0);
        }
    }
    
    private void UpdatePlayerFamilyInfo()
    {
        // A family id of 0 or below counts as no family and shows the localized null text.
        if(mPlayerInfo.playerFamilyId <= 0)
        {
            playerFamilyLabel.text = string.Format(LocalizationTool.GetText("player_family_"), LocalizationTool.GetText("null"));    
        }
        else
        {
            playerFamilyLabel.text = string.Format(LocalizationTool.GetText("player_family_"), mPlayerInfo.playerFamilyName);
        }
    }
    
    public void ButtonChatToHimOnClick()
    {
        CloseButtonOnClick();
        // If the family UI is open, this switches to the city view and puts world chat in its
        // shown state before preparing the private chat.
        if(UISystem.Instance.familyUI.IsVisible == true)
        {
            UISystem.Instance.mainUI.ButtonCityOnClick();
            UISystem.Instance.worldChatUI.SetToPageShowState();
        }
        UISystem.Instance.worldChatUI.PrepareChatToPlayer(mPlayerInfo.playerId, mPlayerInfo.playerName, mPlayerInfo.playerIconId, mPlayerInfo.vip);
    }
    
    public void ButtonAddToBlacklistOnClick()
    {
        // Asks for Yes/No confirmation; only Yes closes the dialog and blacklists the player.
        UISystem.ShowDialog(LocalizationTool.GetText("confirm_add_to_blacklist"), null, ConfirmStyle.YesNo, XiaoChanStyle.naughty, ConfirmAddToBlacklist, null, string.Empty, string.Empty, true);
    }
    
    private void ConfirmAddToBlacklist(bool flag)
    {
        if(flag == true)
        {
            CloseButtonOnClick();
            UISystem.Instance.worldChatUI.AddPlayerToChatBlacklist(mPlayerInfo.playerId);
        }
    }
}
