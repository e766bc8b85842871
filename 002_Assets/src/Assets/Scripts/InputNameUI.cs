/*
 * Collects a player name of 2 to 7 characters, either as the first name or when a rename prop is
 * used. Setting RenameType relabels the title and empties the field. Confirm then calls Rename or
 * UseRenameCard depending on that mode, and the random button fills the field from a server reply.
 * Each callback checks the reply code; on success the page closes, and on the first-name path the
 * tutorial also advances when it sits at the enter-name step.
 */
using UnityEngine;
using System;
using SimpleJson;

public class InputNameUI : BaseUI {
	public UIInput playerNameInput;
	
	public UILabel titleLabel;
	public UILabel inputLabel;
	
	/// <summary>
	/// Defaults to first-name mode, so the page works without the setter being called.
	/// </summary>
	private RenameType mRenameType = RenameType.NewName;
	public RenameType RenameType
	{
		get
		{
			return mRenameType;
		}
		set
		{
			// The setter redraws the labels and clears any typed text, so it should be set before
			// the page is shown.
			mRenameType = value;
			UpdateAll();
		}
	}
	
	/// <summary>
	/// Only read when a rename card is used; unlike RenameType, setting it redraws nothing.
	/// </summary>
	private PropId mPropId = PropId.RenamingProp;
	public PropId PropId
	{
		get
		{
			return mPropId;
		}
		set
		{
			mPropId = value;
		}
	}
	
	void UpdateAll ()
	{
		switch (mRenameType) {
		case RenameType.NewName:
			titleLabel.text = LocalizationTool.GetText ("please_enter_player_name");
			break;
		case RenameType.UseRenameCard:
			titleLabel.text = LocalizationTool.GetText ("please_enter_new_player_name");
			break;
		default:
			titleLabel.text = LocalizationTool.GetText ("please_enter_player_name");
			break;
		}
		
		playerNameInput.value = string.Empty;
		inputLabel.text = LocalizationTool.GetText ("2_to_7_characters");
	}
	
	public void ButtonConfirmOnClick ()
	{
		// Length check example: "ab" and "abcdefg" are sent, while "a" or an 8-character name show
		// an error and send no request.
		if (playerNameInput.value.Length < 2 || playerNameInput.value.Length > 7) {
			UISystem.ShowDialog (LocalizationTool.GetText ("player_name_length_error"));
		} else if (mRenameType == RenameType.NewName) {
			NetworkManager.Rename (playerNameInput.value, RenameFinish);
		} else if (mRenameType == RenameType.UseRenameCard) {
			NetworkManager.UseRenameCard (mPropId, playerNameInput.value, UseRenameCardFinish);
		}
	}
	
	public void ButtonRandomNameOnClick ()
	{
		NetworkManager.RandomName (GetRandomNameFinish);
	}
	
	public void ButtonCloseOnClick ()
	{
		// In first-name mode the close button does nothing, so the player cannot leave without a
		// name.
		if (mRenameType == RenameType.UseRenameCard) {
			SetPageVisible (false);
		}
	}
	
	void RenameFinish (JsonObject data)
	{
		Debug.Log ("RenameFinish --------------- " + data.ToString ());
		var code = Convert.ToInt32 (data ["code"]);
		if (NetworkManager.CODE_OK == code) {
			// The stored name comes from the input field, not from the reply.
			Player.PlayerName = playerNameInput.value;
			SetPageVisible (false);
			if (TutorialManager.CurrentIndex == TutorialManager.Index_EnterName) {
				TutorialManager.NextStep ();
				
				Player.SubmitUserInfoToAGame(1, false);
			}
		} else {
			// Every non-OK code shows the same "name_reapet" text.
			UISystem.ShowDialog (LocalizationTool.GetText ("name_reapet"));
		}
	}
	
	void UseRenameCardFinish (JsonObject data)
	{
		Debug.Log ("UseRenameCardFinish --------------- " + data.ToString ());
		var code = Convert.ToInt32 (data ["code"]);
		if (NetworkManager.CODE_OK == code) {
			// The new name and the remaining prop count both come from the reply. The count always
			// goes to the RenamingProp entry, whatever mPropId holds.
			Player.PlayerName = Convert.ToString (data ["newNick"]);
			GameSystem.Props[PropId.RenamingProp].PropCount = Convert.ToInt32(data ["propNum"]);
			SetPageVisible (false);
			UISystem.ShowDialog (LocalizationTool.GetText ("rename_success"), null, DataClass.DialogStyle.ConfirmStyle.NoButton);
		}
	}
	
	void GetRandomNameFinish (JsonObject data)
	{
		Debug.Log ("GetRandomNameFinish --------------- " + data.ToString ());
		var code = Convert.ToInt32 (data ["code"]);
		if (NetworkManager.CODE_OK == code) {
			// In first-name mode, a random name is stored on Player before the player confirms it.
			if(mRenameType == RenameType.NewName)
			{
				Player.PlayerName = data["name"].ToString();
			}
			playerNameInput.value = data["name"].ToString();
		}
	}
}
