/*
 * Loads the Privacy text resource at start and turns literal backslash-n pairs into line breaks.
 * Closing hides the page through the UISystem instance.
 */
using UnityEngine;

public class ProvicyDialog : BaseUI
{
	
	public UILabel privacyLabel;
	
	void Start () {
		TextAsset test = Resources.Load("Privacy") as TextAsset;
		privacyLabel.text = test.text.Replace("\\n","\n");
		
	}
	
	void Update () {
	
	}
	
	public void OnCloseButtonClick(GameObject sender)
	{
		UISystem.Instance.provicyDialog.pageGameObject.SetActive(false);
	}
}
