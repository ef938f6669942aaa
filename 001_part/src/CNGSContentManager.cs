/*
 * Static pass-through to the native content manager. Uploads, fetches of the player's own or a
 * friend's file, deletes, status queries and a lock pair each forward to one native call. Fetched
 * data is read back in two steps: a length query, then a copy into an array the caller sizes.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class CNGSContentManager {
	
	/// <summary>
	/// Status values as returned by the native status call. NUM_CMS (5) counts the five real
	/// states, so CMS_INVALID (6) lies past them.
	/// </summary>
	public enum ContentManagerStatus : int
	{
		CMS_UPLOADING = 0,
		CMS_DOWNLOADING,
		CMS_DELETING,
		CMS_IDLE,
		CMS_LOCK,
		NUM_CMS,
		CMS_INVALID
	};
	
	
	// This const MUST match the dll !!! IMPORTANT!
	private const string m_ExternalFileName = "ngserv";
	
	[DllImport(m_ExternalFileName)] private static extern void CNGSContentManager_UploadContent (string filename, byte[] pData, int dataLength);
	[DllImport(m_ExternalFileName)] private static extern void CNGSContentManager_GetContentSelf (string filename);
	[DllImport(m_ExternalFileName)] private static extern void CNGSContentManager_GetContentFriend (int friendId, string filename);
	[DllImport(m_ExternalFileName)] private static extern int CNGSContentManager_GetResponseLength ();
	[DllImport(m_ExternalFileName)] private static extern void CNGSContentManager_GetResponseData (byte[] pData);
	[DllImport(m_ExternalFileName)] private static extern void CNGSContentManager_DeleteContent (string filename);
	[DllImport(m_ExternalFileName)] private static extern CNGSContentManager.ContentManagerStatus CNGSContentManager_getContentManagerStatus ();
	[DllImport(m_ExternalFileName)] private static extern void CNGSContentManager_Lock ();
	[DllImport(m_ExternalFileName)] private static extern void CNGSContentManager_Unlock ();
	[DllImport(m_ExternalFileName)] private static extern string CNGSContentManager_GetCurrentFileName ();

	public static void UploadContent(string filename, byte[] pData, int dataLength)
	{
		CNGSContentManager_UploadContent (filename, pData, dataLength);
	}
	public static void GetContentSelf(string filename)
	{
		CNGSContentManager_GetContentSelf(filename);
	}
	public static void GetContentFriend(int friendId, string filename)
	{
		CNGSContentManager_GetContentFriend(friendId, filename);
	}
	public static int GetResponseLength()
	{
		return CNGSContentManager_GetResponseLength();
	}
	/// <summary>
	/// Only the array crosses into the native call, with no length, so allocate it first with at
	/// least GetResponseLength() bytes, for example new byte[GetResponseLength()].
	/// </summary>
	public static void GetResponseData(byte[] pData)
	{
		CNGSContentManager_GetResponseData(pData);
	}
	public static void DeleteContent(string filename)
	{
		CNGSContentManager_DeleteContent(filename);
	}
	public static ContentManagerStatus GetContentManagerStatus()
	{
		return CNGSContentManager_getContentManagerStatus();
	}
	/// <summary>
	/// Lock and Unlock are separate native calls with nothing pairing them here, so each Lock needs
	/// a matching Unlock from the caller.
	/// </summary>
	public static void Lock()
	{
		CNGSContentManager_Lock();
	}
	public static void Unlock()
	{
		CNGSContentManager_Unlock();
	}
	public static string GetCurrentFileName()
	{
		return CNGSContentManager_GetCurrentFileName();
	}
	
}
