/*
 * Shows a save conflict by copying a ConflictInfo into two matching sets of labels, one for the
 * device save and one for the online save. Each set shows level, XP, coins, tickets, date and
 * time.
 */
using UnityEngine;

[AddComponentMenu("UIHandlers/Conflict Banner")]
public class ConflictBannerHandler : MonoBehaviour
{
    public SpriteText _messageText;
    public UIButton _deviceButton;
	public SpriteText _deviceLevel;
	public SpriteText _deviceXP;
	public SpriteText _deviceCoins;
	public SpriteText _deviceTickets;
	public SpriteText _deviceDate;
	public SpriteText _deviceTime;
    public UIButton _onlineButton;
	public SpriteText _onlineLevel;
	public SpriteText _onlineXP;
	public SpriteText _onlineCoins;
	public SpriteText _onlineTickets;
	public SpriteText _onlineDate;
	public SpriteText _onlineTime;
	
	private void Start()
    {
    }
	
	public void SetSavesData(ConflictInfo info)
	{
		_messageText.Text = info.Message;
		_deviceLevel.Text = info.DeviceLevel;
		_deviceXP.Text = info.DeviceXP;
		_deviceCoins.Text = info.DeviceCoins;
		_deviceTickets.Text = info.DeviceTickets;
		_deviceDate.Text = info.DeviceDate;
		_deviceTime.Text = info.DeviceTime;
		// Each button's click target, script and method name, comes from the info object, so the
		// caller decides what choosing each side does.
		_deviceButton.scriptWithMethodToInvoke = info.ButtonDeviceScriptToInvoke;
		_deviceButton.methodToInvoke = info.ButtonDeviceMethodToInvoke;
		
		_onlineLevel.Text = info.OnlineLevel;
		_onlineXP.Text = info.OnlineXP;
		_onlineCoins.Text = info.OnlineCoins;
		_onlineTickets.Text = info.OnlineTickets;
		_onlineDate.Text = info.OnlineDate;
		_onlineTime.Text = info.OnlineTime;
		_onlineButton.scriptWithMethodToInvoke = info.ButtonOnlineScriptToInvoke;
		_onlineButton.methodToInvoke = info.ButtonOnlineMethodToInvoke;
	}
}
