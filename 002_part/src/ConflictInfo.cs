using UnityEngine;

/// <summary>
/// What the conflict popup shows of the device save and the online save, and the methods its two
/// buttons call.
/// </summary>
public struct ConflictInfo
{
	public string Message;
	public string DeviceLevel;
	public string DeviceXP;
	public string DeviceCoins;
	public string DeviceTickets;
	public string DeviceDate;
	public string DeviceTime;
	public string OnlineLevel;
	public string OnlineXP;
	public string OnlineCoins;
	public string OnlineTickets;
	public string OnlineDate;
	public string OnlineTime;
	public MonoBehaviour ButtonDeviceScriptToInvoke;
	public MonoBehaviour ButtonOnlineScriptToInvoke;
	public string ButtonDeviceMethodToInvoke;
	public string ButtonOnlineMethodToInvoke;
}
