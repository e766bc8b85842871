/*
 * Dialog for choosing how much YuanBao to send in a packet. Three buttons set SendYuanBaoAmount to
 * 100, 1000 or 10000 and keep only the chosen button pressed.
 */
using UnityEngine;

public class SendMoneyPacketDialog : FixedDialog {
	
    public UIButtonStateEx send100YuanBaoButton;
    public UIButtonStateEx send1000YuanBaoButton;
    public UIButtonStateEx send10000YuanBaoButton;
    
    /// <summary>
    /// Defaults to 100 before any button is pressed.
    /// </summary>
    private int mSendYuanBaoAmount = 100;
	
	public int SendYuanBaoAmount
	{
		get
		{
            return mSendYuanBaoAmount;
		}
	}
	
    /// <summary>
    /// The first time the page becomes visible, 100 is selected so the buttons match the default
    /// amount; later openings keep the last choice.
    /// </summary>
    private bool isFirstOpen = true;
    public override void SetPageVisible (bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible (visible, popStackCount, changeVisibleCount);
        if(visible == true && isFirstOpen == true)
        {
            Send100YuanBaoOnClick();
            isFirstOpen = false;
        }
    }
   

    public void Send100YuanBaoOnClick()
    {
        mSendYuanBaoAmount = 100;
        send100YuanBaoButton.Press  = true;
        send1000YuanBaoButton.Press = false;
        send10000YuanBaoButton.Press = false;
    }
    
    public void Send1000YuanBaoOnClick()
    {
        mSendYuanBaoAmount = 1000;
        send100YuanBaoButton.Press  = false;
        send1000YuanBaoButton.Press = true;
        send10000YuanBaoButton.Press = false;
    }
    
    public void Send10000YuanBaoOnClick()
    {
        mSendYuanBaoAmount = 10000;
        send100YuanBaoButton.Press  = false;
        send1000YuanBaoButton.Press = false;
        send10000YuanBaoButton.Press = true;
    }
}
