using System;
using System.Runtime.InteropServices;

public class CNGSLocalUser:CNGSUser
{
#if UNITY_IPHONE
	private const string m_ExternalFileName = "__Internal";
#else
	private const string m_ExternalFileName = "ngserv";
#endif

	[DllImport (m_ExternalFileName)]
	private static extern void NGSLocalUser_Login(IntPtr userPtr, int snType);
	
	[DllImport (m_ExternalFileName)]
	private static extern void NGSLocalUser_Logout(IntPtr userPtr, int snType);
	
	[DllImport (m_ExternalFileName)]
	private static extern void NGSLocalUser_DisassociateUser(IntPtr user, int sourceType);

	[DllImport (m_ExternalFileName)]
	private static extern void NGSLocalUser_RemoveUserAttribute(IntPtr user, int snType);
	
	[DllImport (m_ExternalFileName)]
	private static extern void NGSLocalUser_UpdateUserInfo(IntPtr userPtr);
	
	[DllImport (m_ExternalFileName)]
	private static extern void NGSLocalUser_ResetCredentials(IntPtr user, Boolean deleteSavedCredentials);
	
	[DllImport (m_ExternalFileName)]
	private static extern void NGSLocalUser_Reset(IntPtr userPtr);
	
	[DllImport (m_ExternalFileName)]
	private static extern void NGSLocalUser_CheckServerVersionCompatibility(IntPtr user);
	
	[DllImport (m_ExternalFileName)]
	private static extern bool NGSLocalUser_isAuthenticated(IntPtr user, int snType);

	[DllImport (m_ExternalFileName)]
	private static extern IntPtr NGSLocalUser_GetMessageQueue(IntPtr user);
	
	[DllImport (m_ExternalFileName)]
	private static extern IntPtr NGSLocalUser_GetSession(IntPtr userPtr);

	[DllImport (m_ExternalFileName)]
	private static extern IntPtr NGSLocalUser_getFriendList(IntPtr userPtr);

	[DllImport (m_ExternalFileName)]
	private static extern IntPtr NGSLocalUser_getAllFriendsList(IntPtr userPtr);

	[DllImport (m_ExternalFileName)]
	private static extern IntPtr NGSLocalUser_getRandomNonFriendList(IntPtr user);

	[DllImport (m_ExternalFileName)]
	private static extern void NGSLocalUser_LoadFriendListFromServer(IntPtr userPtr, int snType);

	[DllImport (m_ExternalFileName)]
	private static extern void NGSLocalUser_UpdateRandomNonFriendListFromServer(IntPtr user);

	public CNGSLocalUser(IntPtr userPtr) : base(userPtr){
	}

	public void Login(int snType)
	{
		NGSLocalUser_Login(m_ptr, snType);
	}

	public void Logout(int snType)
	{
		NGSLocalUser_Logout(m_ptr, snType);
	}

	public bool IsAuthenticated(int snType)
	{
		return NGSLocalUser_isAuthenticated(m_ptr, snType);
	}

	public void DisassociateUser(int snType)
	{
		NGSLocalUser_DisassociateUser(m_ptr, snType);
	}

	public void RemoveUserAttribute(int snType)
	{
		NGSLocalUser_RemoveUserAttribute(m_ptr, snType);
	}

	public void UpdateUserInfo()
	{
		NGSLocalUser_UpdateUserInfo(m_ptr);
	}
	
	public void ResetCredentials(Boolean deleteSavedCredentials)
	{
		NGSLocalUser_ResetCredentials(m_ptr, deleteSavedCredentials);
	}

	public void Reset(int snType)
	{
		NGSLocalUser_Reset(m_ptr);
	}

	public void CheckServerVersionCompatibility()
	{
		NGSLocalUser_CheckServerVersionCompatibility(m_ptr);
	}

	public CNGSMessageQueue GetMessageQueue()
	{
		return new CNGSMessageQueue(NGSLocalUser_GetMessageQueue(m_ptr));
	}

	public CNGSSession GetSession()
	{
		return new CNGSSession(NGSLocalUser_GetSession(m_ptr));
	}

	public CNGSRemoteUserList GetFriendList()
	{
		return new CNGSRemoteUserList(NGSLocalUser_getFriendList(m_ptr));
	}

	public CNGSRemoteUserList GetAllFriendsList()
	{
		return new CNGSRemoteUserList(NGSLocalUser_getAllFriendsList(m_ptr));
	}

	public CNGSRemoteUserList GetRandomNonFriendList()
	{
		return new CNGSRemoteUserList(NGSLocalUser_getRandomNonFriendList(m_ptr));
	}

	public void LoadFriendListFromServer(int snType){
		NGSLocalUser_LoadFriendListFromServer(m_ptr, snType);
	}

	public void UpdateRandomNonFriendListFromServer()
	{
		NGSLocalUser_UpdateRandomNonFriendListFromServer(m_ptr);
	}
}
