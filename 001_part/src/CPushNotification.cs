/*
 * Static push-notification entry points: PushNotification_GetPayLoad is bound to the native ngserv
 * library, while Register, IsEnabled and ToggleEnable forward to private methods in this class
 * that return false or do nothing.
 */
using UnityEngine;

public class CPushNotification
{
	// external file that will be bound to this class
	private const string m_ExternalFileName = "ngserv";

	static private bool PushNotification_Register(string key, string authentication)
	{ return false;	}
	
	static private bool PushNotification_IsEnabled()
	{ return false;	}
	
	/// <summary>
	/// The returned string is marshalled back from the native call.
	/// </summary>
	[System.Runtime.InteropServices.DllImport(m_ExternalFileName)]
	static public extern string PushNotification_GetPayLoad();
	
	static public void PushNotification_ToggleEnable(bool enable)
	{	}
	
	// for exposing to the outside world
	static public bool Register(string key, string authentication)
	{ return PushNotification_Register(key, authentication);	}
	
	static public bool IsEnabled()
	{ return PushNotification_IsEnabled();	}
	
	static public void ToggleEnable(bool enable)
	{ PushNotification_ToggleEnable(enable);	}
};
