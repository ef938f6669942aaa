using System;
using System.Runtime.InteropServices;

public class CNGSJSONData
{
#if UNITY_IPHONE
	private const string m_ExternalFileName = "__Internal";
#else
	private const string m_ExternalFileName = "ngserv";
#endif

	[DllImport (m_ExternalFileName)]
	private static extern void CNGSJSONData_SetUpPath(string fileName, string dataName, string dataPath);
	[DllImport (m_ExternalFileName)]
	private static extern void CNGSJSONData_Load();
	[DllImport (m_ExternalFileName)]
	private static extern void CNGSJSONData_Free();
	[DllImport (m_ExternalFileName)]
	private static extern bool CNGSJSONData_IsBusy();
	[DllImport (m_ExternalFileName)]
	private static extern void CNGSJSONData_SetDownloadServerURL(string url);
	[DllImport (m_ExternalFileName)]
	private static extern bool CNGSJSONData_LoadFromServer(string carrier, string gameid, string platform, bool bForce);
	[DllImport (m_ExternalFileName)]
	private static extern bool CNGSJSONData_FindIntAttribute(string name, string attr);
	[DllImport (m_ExternalFileName)]
	private static extern bool CNGSJSONData_FindStringAttribute(string name, string attr);
	[DllImport (m_ExternalFileName)]
	private static extern UInt64 CNGSJSONData_GetIntAttribute();
	[DllImport (m_ExternalFileName)]
	private static extern string CNGSJSONData_GetStringAttribute();

	public static void SetUpPath(string fileName, string dataName, string dataPath) {
		CNGSJSONData_SetUpPath(fileName, dataName, dataPath);
	}
	public static void Load() {
		CNGSJSONData_Load();
	}
	public static void Free() {
		CNGSJSONData_Free();
	}
	public static bool IsBusy() {
		return CNGSJSONData_IsBusy();
	}
	public static void SetDownloadServerURL(string url) {
		CNGSJSONData_SetDownloadServerURL(url);
	}
	public static bool LoadFromServer(string carrier, string gameid, string platform, bool bForce)
	{
		return CNGSJSONData_LoadFromServer(carrier, gameid, platform, bForce);
	}
	public static bool FindIntAttribute(string name, string attr, ref UInt64 val) {
		bool found = CNGSJSONData_FindIntAttribute(name, attr);
		if(found) {
			val = CNGSJSONData_GetIntAttribute();
		}
		return found;
	}
	public static bool FindStringAttribute(string name, string attr, ref string val) {
		bool found = CNGSJSONData_FindStringAttribute(name, attr);
		if(found) {
			val = CNGSJSONData_GetStringAttribute();
		}
		return found;
	}
}
