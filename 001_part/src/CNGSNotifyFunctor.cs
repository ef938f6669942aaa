using System;
using System.Runtime.InteropServices;

public class CNGSNotifyFunctor
{
#if UNITY_IPHONE
	private const string m_ExternalFileName = "__Internal";
#else
	private const string m_ExternalFileName = "ngserv";
#endif

	[DllImport (m_ExternalFileName)]
	private static extern IntPtr CNGSNotifyForUnity_New();

	[DllImport (m_ExternalFileName)]
	private static extern void CNGSNotifyForUnity_SetCallBackHandler(IntPtr pNotify, string objectName, string methodName, string message);
	
	public IntPtr m_ptr;
	
	public CNGSNotifyFunctor()
	{
		m_ptr = CNGSNotifyForUnity_New();
	}
	
	public CNGSNotifyFunctor(IntPtr ptr)
	{
		m_ptr = ptr;
	}
	
	public void SetNotifyHandler(string objectName, string methodName, string message)
	{
		CNGSNotifyForUnity_SetCallBackHandler(m_ptr, objectName, methodName, message);
	}
}
