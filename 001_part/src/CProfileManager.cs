using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class CProfileManager : CNGSServerObject
{
    /// <summary>
    /// Name of the native library that every DllImport below binds to.
    /// </summary>
    const string m_ExternalFileName = "ngserv";
	
	#region External Native Methods
	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_anonymousLocalDataDelete(System.IntPtr profile);

	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_dataExistsForUser(System.IntPtr profile, int clientId);

	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_contentExistsWithinDir(System.IntPtr profile, int clientId, string dataFileName);

	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_loadFromFileSystem(System.IntPtr profile, string dataFileName, int clientId);

	/// <summary>
	/// The load and save calls only start a request; their results come back later through the
	/// HandleResponse methods, which read the native caches to learn which collection types were
	/// answered.
	/// </summary>
	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_loadFromServer(System.IntPtr profile, int[] collectionTypes, int arrayLength);

	[DllImport(m_ExternalFileName)]
	static extern void CProfileManager_resolveLocalServerDataConflicts(System.IntPtr profile, int[] collectionTypes, int arrayLength);
	
	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_loadFriendDataFromServer(System.IntPtr profile, System.IntPtr remoteUser, int[] collectionTypes, int arrayLength);

	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_saveToFileSystem(System.IntPtr profile, string dataFileName, IntPtr[] attributes, int arrayLength);

	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_saveToServer(System.IntPtr profile, int[] collectionTypes, int collectionLength, IntPtr[] attributes, int arrayLength);
	
	/// <summary>
	/// Called twice by GetAttributesCache: first with a null array to get the count, then with an
	/// array of that size to fill in the native attribute pointers.
	/// </summary>
	[DllImport(m_ExternalFileName)]
	static extern int CProfileManager_GetAttributesArrayCache(System.IntPtr profile, IntPtr[] attributes);
	
	/// <summary>
	/// Same two-pass pattern as the attribute cache: a null array returns the count, and a sized
	/// array receives the collection types of the last response.
	/// </summary>
	[DllImport(m_ExternalFileName)]
	static extern int CProfileManager_GetCollectionTypesCache(System.IntPtr profile, int[] collectionTypes);
	
	/// <summary>
	/// Returns the native pointer of the friend whose data was just loaded;
	/// HandleResponseLoadFriendData matches it against the keys of m_friendsData.
	/// </summary>
	[DllImport(m_ExternalFileName)]
	static extern IntPtr CProfileManager_GetFriendCache(System.IntPtr profile);
	
	[DllImport(m_ExternalFileName)]
	static extern void CProfileManager_EnableObfuscate(System.IntPtr profile, bool obfuscate);
	
	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_uploadFileBackedData(System.IntPtr profile, string uploadName, string dataFileName);
	
	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_downloadFileBackedData(System.IntPtr profile, string dataFileName);
	
	[DllImport(m_ExternalFileName)]
	static extern bool CProfileManager_downloadFileBackedDataFriend(System.IntPtr profile, string dataFileName, IntPtr friendPtr);
	#endregion
	
	/// <summary>
	/// Picks which of the three per-type buffers GetGameData reads; Local and Server are aliases
	/// with the same values as GDS_LOCAL and GDS_SERVER.
	/// </summary>
	public enum GameDataSource
	{
		GDS_MEMORY,
		GDS_LOCAL,
		GDS_SERVER,
		Local = GDS_LOCAL,
		Server = GDS_SERVER,
	};
	
	/// <summary>
	/// Working copy that the game reads and writes, keyed by collection type; Save and
	/// SyncWithServer always read from this table.
	/// </summary>
	private Hashtable m_gameData;
	/// <summary>
	/// Staging copy that server responses are written into, so they can be compared with local data
	/// before either is copied into m_gameData.
	/// </summary>
	private Hashtable m_gameDataFromServerTemp;
	/// <summary>
	/// Staging copy filled by LoadFromFileSystem; its data reaches m_gameData only through
	/// copyAllData or copyDataBuffer.
	/// </summary>
	private Hashtable m_gameDataFromLocalTemp;
	/// <summary>
	/// Friend registry keyed by the friend's native pointer (IntPtr), not by the friend object.
	/// </summary>
	private Hashtable m_friendsData;
	
	/// <summary>
	/// Holds three descriptors for each file-backed type registered; isAvailable only waits on the
	/// content manager while this list is non-empty.
	/// </summary>
	private ArrayList m_dataDescriptors = new ArrayList();
	/// <summary>
	/// Friends whose load request is still outstanding during LoadAllFriendsData; when it empties,
	/// the handler is told that all friends are loaded.
	/// </summary>
	private ArrayList m_friendsCache;
	
	/// <summary>
	/// Set by the friend load calls and read in HandleResponseLoadFriendData to decide whether
	/// file-backed friend collections are downloaded too.
	/// </summary>
	private bool m_populateContentFile;
	
	/// <summary>
	/// Outstanding asynchronous work for the current load or save; each callback removes its types,
	/// and whichever callback empties the list calls loadSaveEnd and raises the final notification.
	/// </summary>
	private ArrayList m_runningCollectionTypes;
	/// <summary>
	/// Types reported to the handler when the operation finishes; CNGSHandleProfileDataConflict may
	/// replace it with only the conflicting types.
	/// </summary>
	private ArrayList m_requestedCollectionTypes;
	/// <summary>
	/// Attribute-backed types held back by SyncWithServer until a file upload finishes;
	/// HandleContentFileUploaded sends them and clears the list.
	/// </summary>
	private ArrayList m_pendingCollectionTypes;
	
	/// <summary>
	/// Keyed by the remote upload name (file name plus slot suffix), so the upload callback can
	/// find the collection from the content manager's current file name.
	/// </summary>
	private Hashtable uploadFiles = new Hashtable();
	/// <summary>
	/// Keyed by remote download name, the same way uploads are keyed; the value may be a memory
	/// entry or a server staging entry, and the download callback branches on which.
	/// </summary>
	private Hashtable downloadFiles = new Hashtable();
	/// <summary>
	/// Only one pending friend download is tracked; a new downloadFileBackedDataFriend call
	/// replaces both this and downloadFriend.
	/// </summary>
	private CSaveRestoreInterface downloadFriendFile;
	private CNGSRemoteUser downloadFriend;
	
	public CProfileManager(IntPtr ptr)
		: base(ptr)
	{
		m_gameData = new Hashtable();
		m_gameDataFromServerTemp = new Hashtable();
		m_gameDataFromLocalTemp = new Hashtable();
		
		m_friendsData = new Hashtable();
		m_friendsCache = new ArrayList();
		m_populateContentFile = false;
		
		m_runningCollectionTypes = new ArrayList();
		m_requestedCollectionTypes = new ArrayList();
		m_pendingCollectionTypes = new ArrayList();
	}	
	
	public void EnableObfuscate(bool obfuscate)
	{
		// Only forwards the flag to the native profile; nothing in the managed buffers changes.
		CProfileManager_EnableObfuscate(m_ptr, obfuscate);
	}
	
	/// <summary>
	/// A descriptor type is mapped to the type that owns it, and that owner's descriptor is
	/// returned. For example, if descriptor type d matches type 5, GetGameData(d, GDS_LOCAL) looks
	/// up m_gameDataFromLocalTemp[5] and returns its getDescriptor().
	/// </summary>
	public CSaveRestoreInterface GetGameData(int collectionType, GameDataSource source)
	{
		int id = collectionType;
		CSaveRestoreInterface gameData = null;
		if (CSaveRestoreInterface.IsDescriptorType(collectionType))
		{
			id = CSaveRestoreInterface.GetMatchedType(collectionType);
		}
		if (source == GameDataSource.GDS_LOCAL)
		{
			gameData = (CSaveRestoreInterface)m_gameDataFromLocalTemp[id];
		}
		else if (source == GameDataSource.GDS_SERVER)
		{
			gameData = (CSaveRestoreInterface)m_gameDataFromServerTemp[id];
		}
		else if (source == GameDataSource.GDS_MEMORY)
		{
			gameData = (CSaveRestoreInterface)m_gameData[id];
		}
		
		if (CSaveRestoreInterface.IsDescriptorType(collectionType))
		{
			gameData = gameData.getDescriptor();
		}
		return gameData;
	}

	public void ClearFriendRegistry()
	{
		m_friendsData.Clear();
	}
	
	public void RegisterFriendData(CProfileFriendInterface friendData)
	{
		RegisterFriendData(friendData, false);
	}
	
	/// <summary>
	/// With replace false, an existing entry for the same friend pointer is kept; with replace
	/// true, it is overwritten.
	/// </summary>
	public void RegisterFriendData(CProfileFriendInterface friendData, bool replace)
	{
		IntPtr keyPtr = friendData.GetFriend().m_ptr;
		if(!m_friendsData.ContainsKey(keyPtr) || replace)
		{
			m_friendsData[friendData.GetFriend().m_ptr] = friendData;
		}
	}
	
	public CProfileFriendInterface GetFriendData(CNGSRemoteUser friend)
	{
		if(m_friendsData.ContainsKey(friend.m_ptr))
		{
			return (CProfileFriendInterface)m_friendsData[friend.m_ptr];
		}
		return null;
	}
	
	/// <summary>
	/// Returns true if at least one friend request started. Friends whose request fails at once are
	/// taken out of the tracking cache, because no callback will arrive to remove them.
	/// </summary>
	public bool LoadAllFriendsData() 
	{
		bool ret = false;
		
		// Bulk friend loads never download file-backed content, so HandleResponseLoadFriendData
		// reports each friend as soon as its attributes arrive.
		m_populateContentFile = false;
		
		// building cache for loaded friend data tracking
		m_friendsCache.Clear();
		foreach(DictionaryEntry item in m_friendsData)
		{
			m_friendsCache.Add(item.Key);
		}
		
		foreach(DictionaryEntry item in m_friendsData)
		{
			ArrayList types = ((CProfileFriendInterface)m_friendsData[item.Key]).GetCollectionTypes();
			bool loadStatus = CProfileManager_loadFriendDataFromServer(m_ptr, (IntPtr)item.Key, (int[])(types.ToArray(typeof(int))), types.Count);
			if(loadStatus)
			{
				ret = true;
			}
			else
			{
				m_friendsCache.Remove(item.Key);
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Returns false without starting a request when the friend was never registered through
	/// RegisterFriendData.
	/// </summary>
	public bool LoadFriendData(CNGSRemoteUser friend, bool populateContentFile = false) 
	{
		m_populateContentFile = populateContentFile;
		if(m_friendsData.ContainsKey(friend.m_ptr))
		{
			ArrayList types = ((CProfileFriendInterface)m_friendsData[friend.m_ptr]).GetCollectionTypes();
			return CProfileManager_loadFriendDataFromServer(m_ptr, friend.m_ptr, (int[])(types.ToArray(typeof(int))), types.Count);
		}
		return false;
	}
	
	/// <summary>
	/// Finds the registered friend whose pointer equals the one native reports as loaded. An
	/// unmatched response is reported as a failure with a null friend.
	/// </summary>
	public void HandleResponseLoadFriendData(bool success)
	{
		IntPtr loadedFriendData = CProfileManager_GetFriendCache(m_ptr);
		foreach(DictionaryEntry item in m_friendsData)
		{
			if((IntPtr)item.Key == loadedFriendData)
			{
				CProfileFriendInterface friend = (CProfileFriendInterface)m_friendsData[item.Key];
				if(success)
				{
					bool hasFileBackedData = false;
					Hashtable data = GetAttributesCache();
					ArrayList types = friend.GetCollectionTypes();
					// Every attribute-backed collection receives the same attribute table;
					// presumably setAllData picks out the attributes it owns by name.
					foreach(int type in types)
					{
						CSaveRestoreInterface inter = friend.GetData(type);

						if(inter.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
						{
						  	continue;
						}

						inter.setAllData(data);
					}

					// File-backed collections are downloaded only when the caller asked for them.
					// In that case the success notification is left to
					// HandleContentFileDownloadedFriend.
					if(m_populateContentFile)
					{
						foreach(int type in types)
						{
							CSaveRestoreInterface inter = friend.GetData(type);

							if(inter.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
							{
								hasFileBackedData = true;
								downloadFileBackedDataFriend(inter, friend.GetFriend());
							}
						}
					}

					if(!hasFileBackedData)
					{
						CNGS.Handler.HandleLoadedFriendData(true, friend.GetFriend());
					}
				}
				else
				{
					CNGS.Handler.HandleLoadedFriendData(false, friend.GetFriend());
				}
				// The Count check keeps a single LoadFriendData call, which leaves the cache
				// empty, from raising the all-friends notification.
				if(m_friendsCache.Count > 0)
				{
					m_friendsCache.Remove(item.Key);
					if(m_friendsCache.Count == 0)
					{
						CNGS.Handler.HandleLoadedAllFriendsData();
					}
				}
				return;
			}
		}
		CNGS.Handler.HandleLoadedFriendData(false, null);
	}

	/// <summary>
	/// Registers the memory copy and both staging copies for one collection type. A type mismatch
	/// is only logged, and each copy is still stored under its own type.
	/// </summary>
	public void RegisterSaveRestoreInterface(CSaveRestoreInterface pGameData, CSaveRestoreInterface pDataFromServerTemp, CSaveRestoreInterface pDataFromLocalTemp)
	{	
		if(pGameData.getCollectionType() != pDataFromServerTemp.getCollectionType() || 
			pGameData.getCollectionType() != pDataFromLocalTemp.getCollectionType())
		{
			Debug.LogError("CollectionType not matched!");
		}

		m_gameData[pGameData.getCollectionType()] = pGameData;
		m_gameDataFromServerTemp[pDataFromServerTemp.getCollectionType()] = pDataFromServerTemp;
		m_gameDataFromLocalTemp[pDataFromLocalTemp.getCollectionType()] = pDataFromLocalTemp;

		// 若为file backed data, 需要添加DataDescriptor
		if(pGameData.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
		{
			CProfileDataDescriptor gameDescriptor = new CProfileDataDescriptor();
			CProfileDataDescriptor dataFromServerTempDescriptor = new CProfileDataDescriptor();
			CProfileDataDescriptor dataFromLocalTempDescriptor = new CProfileDataDescriptor();
			int matchedType = CSaveRestoreInterface.GetMatchedType(pGameData.getCollectionType());
			gameDescriptor.setCollectionType(matchedType);
			dataFromServerTempDescriptor.setCollectionType(matchedType);
			dataFromLocalTempDescriptor.setCollectionType(matchedType);

			pGameData.setDescriptor(gameDescriptor);
			pDataFromLocalTemp.setDescriptor(dataFromLocalTempDescriptor);
			pDataFromServerTemp.setDescriptor(dataFromServerTempDescriptor);

			gameDescriptor.setFile(pGameData);
			dataFromLocalTempDescriptor.setFile(pDataFromLocalTemp);
			dataFromServerTempDescriptor.setFile(pDataFromServerTemp); 

			m_dataDescriptors.Add(gameDescriptor);
			m_dataDescriptors.Add(dataFromLocalTempDescriptor);
			m_dataDescriptors.Add(dataFromServerTempDescriptor);
		}
	}

	public void GetAllRegisteredCollections(ArrayList collectionTypes)
	{
		foreach(DictionaryEntry item in m_gameData)
		{
			collectionTypes.Add(item.Key);
		}
	}

	/// <summary>
	/// Client id -1 is the anonymous store. Its data is promoted only when the signed-in user has
	/// none of their own; otherwise the anonymous data is deleted. Returns true only after a
	/// promotion.
	/// </summary>
	public bool CheckAnonymousLocalData()
	{
		if(CNGS.LocalUser.IsValid() && AnonymousLocalDataExists())
		{
			if(!DataExistsForUser(CNGS.LocalUser.GetClientID()))
			{
				AnonymousLocalDataPromote();

				return true;
			}
			else
			{
				AnonymousLocalDataDelete();
			}
		}

		return false;
	}

	/// <summary>
	/// Reads each type from disk, sorts it by its saved status, and sends any type that needs the
	/// server to it. Returns false when busy, when the server request cannot start, or when server
	/// data was needed but no user is signed in.
	/// </summary>
	public bool Load(ArrayList collectionTypes) 
	{
		bool ret = true;

		if(!isAvailable())
		{
			return false;
		}

		if(CheckAnonymousLocalData())
		{
			// After a promotion the load starts over, so the promoted data written under the user
			// is read through the normal path.
			return Load(collectionTypes);
		}

		// Takes the content manager lock; it is released by loadSaveEnd, either below or in
		// whichever callback empties m_runningCollectionTypes.
		loadSaveStart();

		ArrayList availableCollectionTypes = new ArrayList();
		ArrayList staleCollectionTypes = new ArrayList();
		ArrayList syncCollectionTypes = new ArrayList();
		ArrayList loadFromServerCollectionTypes = new ArrayList();
		foreach(int collectionType in collectionTypes)
		{
			CSaveRestoreInterface gameDataFromLocal = GetGameData(collectionType, GameDataSource.GDS_LOCAL);
			CSaveRestoreInterface gameData = GetGameData(collectionType, GameDataSource.GDS_MEMORY);
			// A failed read, for example a missing file, sends the type to the server. A
			// successful read is sorted by the status that was stored with the data.
			if(LoadFromFileSystem(collectionType, CNGS.LocalUser.GetClientID()))
			{
				// The switch has no default branch, so a status outside these four leaves the type
				// in none of the lists.
				switch (gameDataFromLocal.getDataSaveStatus ()) {
				case CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_NO_DATA:
				{
					// error
					Debug.Log("Error: local datastore read with state PDSS_NO_DATA");
					loadFromServerCollectionTypes.Add(collectionType);
				}
					break;

				case CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL:
				{
					// use local data
					gameData.copyAllData (gameDataFromLocal);

					if (gameData.getDescriptor () != null && gameDataFromLocal.getDescriptor() != null) {
						gameData.getDescriptor ().copyAllData (gameDataFromLocal.getDescriptor ());
					}

					availableCollectionTypes.Add(collectionType);
					syncCollectionTypes.Add(collectionType);
				}
					break;

				case CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER:
				{
					// use local data
					gameData.copyAllData (gameDataFromLocal);

					if (gameData.getDescriptor () != null && gameDataFromLocal.getDescriptor() != null) {
						gameData.getDescriptor ().copyAllData (gameDataFromLocal.getDescriptor ());
					}

					availableCollectionTypes.Add(collectionType);
				}
					break;

				// INVALID is written by InvalidateLocalData and means the local copy must be
				// reconciled with the server before it can be used.
				case CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_INVALID:
				{
					// mark data needs update
					staleCollectionTypes.Add(collectionType);
				}
					break;
				}
			}
			else
			{
				loadFromServerCollectionTypes.Add(collectionType);
			}
		}

		// process batch requests
		m_requestedCollectionTypes.Clear();
		m_runningCollectionTypes.Clear();
		if(availableCollectionTypes.Count > 0)
		{
			m_requestedCollectionTypes.AddRange(availableCollectionTypes);
		}

		if(staleCollectionTypes.Count > 0)
		{
			m_requestedCollectionTypes.AddRange(staleCollectionTypes);

			if(CNGS.LocalUser.IsValid())
			{
				m_runningCollectionTypes.AddRange(staleCollectionTypes);
				ResolveLocalServerDataConflicts(staleCollectionTypes);
			}
			else
			{
				// Without a signed-in user, stale data cannot be reconciled. Every requested type,
				// not only the stale ones, is copied from the local staging buffer into memory.
				copyDataBuffer(collectionTypes, m_gameData, m_gameDataFromLocalTemp);
			}
		}

		if(loadFromServerCollectionTypes.Count > 0)
		{
			m_requestedCollectionTypes.AddRange(loadFromServerCollectionTypes);

			if(CNGS.LocalUser.IsValid())
			{
				m_runningCollectionTypes.AddRange(loadFromServerCollectionTypes);
				ret = LoadFromServer(loadFromServerCollectionTypes);
			}
			else
			{
				foreach(int collectionType in loadFromServerCollectionTypes)
				{
					CSaveRestoreInterface gameData = GetGameData(collectionType, GameDataSource.GDS_MEMORY);
					// With no user the types are marked LOCAL, so a later Save writes them to disk
					// rather than treating them as missing.
					gameData.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL);
				}
				ret = false;
			}
		}
		
		// An empty running list means no callback is pending, so the operation finishes here. The
		// handler is only notified on success.
		if(m_runningCollectionTypes.Count == 0)
		{
			loadSaveEnd();
			if(ret)
			{
				CNGS.Handler.HandleProfileLoaded(ret, m_requestedCollectionTypes);
			}
		}

		return ret;
	}

	bool LoadFromFileSystem(int collectionType, int clientId)
	{
		CSaveRestoreInterface p_gameData = GetGameData( collectionType, GameDataSource.GDS_LOCAL );
		p_gameData.resetAllData();
		bool ret = CProfileManager_loadFromFileSystem(m_ptr, p_gameData.getFileName(), clientId);
		if(ret)
		{
			Hashtable cacheData = GetAttributesCache();
			p_gameData.setAllData(cacheData);

			// load file descriptor backing attributes
			if(p_gameData.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
			{
				CSaveRestoreInterface p_descriptor = p_gameData.getDescriptor();

				if(p_descriptor != null)
				{
					p_descriptor.resetAllData();
					ret = CProfileManager_loadFromFileSystem(m_ptr, p_descriptor.getFileName(), clientId);
					if(ret)
					{
						cacheData = GetAttributesCache();
						p_descriptor.setAllData(cacheData);
					}
				}
			}
		}

		return ret;
	}


	bool LoadFromServer(ArrayList collectionTypes)
	{
		bool ret = false;
		// Works on a copy because ReplaceFileWithDescriptor edits the list, and the caller's list
		// still holds the file types that are tracked in m_runningCollectionTypes.
		ArrayList actualCollections = new ArrayList(collectionTypes);
		ReplaceFileWithDescriptor(ref actualCollections);

		// returns false if there are outstanding requests
		if(!IsBusy())
		{
			// Clears the server staging buffer for these types so stale values from an earlier
			// response cannot survive.
			resetDataBuffer(actualCollections, CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);
			CProfileManager_loadFromServer(m_ptr, (int[])(actualCollections.ToArray(typeof(int))), actualCollections.Count);
			ret = true;
		}
		else
		{
			// busy load fail, release loading lock
			for(int i=0; i<collectionTypes.Count; i++)
			{
				m_runningCollectionTypes.Remove(collectionTypes[i]);
			}
			if(m_runningCollectionTypes.Count == 0)
			{
				loadSaveEnd();
				CNGS.Handler.HandleProfileLoaded(false, m_requestedCollectionTypes);
			}
		}

		return ret;
	}


	// collect server callback responses out of this object

	void ResolveLocalServerDataConflicts(ArrayList collectionTypes)
	{
		// File-backed types are sent to the server as their descriptor types; the conflict
		// callback later maps them back.
		ArrayList actualCollections = new ArrayList(collectionTypes);
		ReplaceFileWithDescriptor(ref actualCollections);

		CProfileManager_resolveLocalServerDataConflicts(m_ptr, (int[])(actualCollections.ToArray(typeof(int))), actualCollections.Count);
	}

	/// <summary>
	/// Writes each type to disk and, if asked and a user is signed in, then syncs it with the
	/// server. Returns false at once, before taking the lock, if a read is in progress or any
	/// non-file type has no data.
	/// </summary>
	public bool Save(ArrayList collectionTypes, bool includeServer)
	{
		bool ret = false;

		if(IsBusyReading())
			return false;
			//every collection type needs to be available
		foreach(int collectionType in collectionTypes)
		{
			CSaveRestoreInterface gameData = GetGameData( collectionType, GameDataSource.GDS_MEMORY );

			if(gameData.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
			{
				continue;
			}
			else if(gameData.getDataSaveStatus() == CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_NO_DATA)
			{
				return false;
			}
		}

		loadSaveStart();

		//copy data
		foreach(int collectionType in collectionTypes)
		{
			CSaveRestoreInterface gameData = GetGameData(collectionType, GameDataSource.GDS_MEMORY);
			// NO_DATA, LOCAL and SERVER all become LOCAL, meaning the disk copy is newer than the
			// server. INVALID is kept, so the next load still reconciles the type.
			switch (gameData.getDataSaveStatus ()) {
			case CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_NO_DATA:
			case CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL:
				gameData.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL);
				ret = saveToFileSystem(gameData);
				break;
			case CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER:
				gameData.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL);
				ret = saveToFileSystem(gameData);
				break;
			case CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_INVALID:
				ret = saveToFileSystem(gameData);
				break;
			}

			// Only the last saveToFileSystem result is kept, so the loop stops at the first
			// failure and leaves later types unwritten.
			if(!ret)
			{
				// fail to save and stop
				break;
			}
		}
		
		if(includeServer && ret && CNGS.LocalUser.IsValid())
		{
			m_runningCollectionTypes.Clear();
			// Stores the caller's list itself, not a copy, as the list that
			// HandleResponseSaveToServer and the upload callback report back.
			m_requestedCollectionTypes = collectionTypes;
			ret = SyncWithServer(collectionTypes);
		}
		else
		{
			loadSaveEnd();
			if(ret)
			{
				CNGS.Handler.HandleProfileSaved(ret, collectionTypes);
			}
		}
		
		return ret;
	}

	/// <summary>
	/// Marshals each attribute's native pointer into an array for the native writer. The return
	/// value reflects only the main file, not the descriptor write below.
	/// </summary>
	bool saveToFileSystem(CSaveRestoreInterface gamedata)
	{
		ArrayList gameAttributes = new ArrayList();
		gamedata.getAllData(gameAttributes);

		int attSize = gameAttributes.Count;
		IntPtr[] ptArray = new IntPtr[attSize];
		int i=0;
		for(i=0; i<attSize; i++)
		{
			ptArray[i] = ((CNGSAttribute)gameAttributes[i]).m_ptr;
		}

		bool ret = CProfileManager_saveToFileSystem(m_ptr, gamedata.getFileName(), ptArray, attSize);

		// save to file system for file backed data
		if(gamedata.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
		{
			CSaveRestoreInterface p_descriptor = gamedata.getDescriptor();
			if(p_descriptor != null)
			{
				if(p_descriptor.getBackingStoreType() == CNGSConst.BackingStoreType.BST_ATTRIBUTE)
				{
					ArrayList descriptorAttributes = new ArrayList();
					// The descriptor is written with the same status as its file, so reading
					// either one back gives a consistent state.
					p_descriptor.setDataSaveStatus(gamedata.getDataSaveStatus());
					p_descriptor.getAllData(descriptorAttributes);

					int descriptorAttrSize = descriptorAttributes.Count;
					IntPtr[] ptArrayDescriptor = new IntPtr[descriptorAttrSize];

					for(int j=0; j<descriptorAttrSize; j++)
					{
						ptArrayDescriptor[j] = ((CNGSAttribute)descriptorAttributes[j]).m_ptr;
					}
					CProfileManager_saveToFileSystem(m_ptr, p_descriptor.getFileName(), ptArrayDescriptor, descriptorAttrSize);
				}
			}
		}

		return ret;
	}
	
	/// <summary>
	/// Only marks the memory entries LOCAL and does not write to disk; callers such as
	/// CNGSHandleProfileDataConflict call Save afterwards.
	/// </summary>
	public void UseDataFromLocal(ArrayList collectionTypes)
	{
		// this applies to the main data backing, no the temp ones
		copyDataBuffer(collectionTypes, m_gameData, m_gameDataFromLocalTemp);
		foreach(int type in collectionTypes)
		{
			CSaveRestoreInterface gameData = GetGameData(type, GameDataSource.GDS_MEMORY);
			gameData.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL);

			if(gameData.getFile() != null)
			{
				gameData.getFile().setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL);
			}
		}
	}
	
	public void UseDataFromServer(ArrayList collectionTypes)
	{
		// this applies to the main data backing, no the temp ones
		copyDataBuffer(collectionTypes, m_gameData, m_gameDataFromServerTemp);
		foreach(int type in collectionTypes)
		{
			CSaveRestoreInterface gameData = GetGameData(type, GameDataSource.GDS_MEMORY);
			gameData.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);
			// save to file system
			saveToFileSystem(gameData);
			if(gameData.getFile() != null)
			{
				gameData.getFile().setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);
				saveToFileSystem(gameData.getFile());
			}
		}
	}

	/// <summary>
	/// Each call wraps the native attributes of the latest native operation. Attributes with the
	/// same name overwrite each other, so the last one wins; 20 is only the table's starting
	/// capacity.
	/// </summary>
	Hashtable GetAttributesCache()
	{
		int count = CProfileManager_GetAttributesArrayCache(m_ptr, null);
		IntPtr[] ptArray = new IntPtr[count];
		CProfileManager_GetAttributesArrayCache(m_ptr, ptArray);

		const int defaultHashTableSize = 20;

		Hashtable attributeTable = new Hashtable(defaultHashTableSize);
		for(int i=0; i<count; i++)
		{
			CNGSAttribute attribute = new CNGSAttribute(ptArray[i]);

			attributeTable[attribute.getName()] = attribute;
		}

		return attributeTable;
	}
	
	int[] GetCollectionTypesCache()
	{
		int count = CProfileManager_GetCollectionTypesCache(m_ptr, null);
		int[] tyArray = new int[count];
		CProfileManager_GetCollectionTypesCache(m_ptr, tyArray);
		
		return tyArray;
	}

	public void HandleResponseLoadFromServer(bool success)
	{
		bool callHandler = false;

		// The types here are the ones that were sent, so a file-backed collection shows up as its
		// descriptor type.
		int[] collectionTypes = GetCollectionTypesCache();

		if(success)
		{
			Hashtable serverAttributes = GetAttributesCache();
			for(int i=0; i<collectionTypes.Length; i++)
			{
				callHandler = true;

				CSaveRestoreInterface gameDataFromServer = GetGameData(collectionTypes[i], GameDataSource.GDS_SERVER);
				gameDataFromServer.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);

				// 设置server gamedata数据。 file backed data将下载文件后处理
				gameDataFromServer.setData(serverAttributes);

				// load file backed data
				bool hasFileBackedData = false;
				// Only attribute-backed entries, including descriptors, are handled here; file
				// content arrives later through HandleContentFileDownloadedSelf.
				if(gameDataFromServer.getBackingStoreType() == CNGSConst.BackingStoreType.BST_ATTRIBUTE)
				{
					if(gameDataFromServer.getDataSaveStatus() != CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_NO_DATA)
					{
						CSaveRestoreInterface localInter = GetGameData(collectionTypes[i], GameDataSource.GDS_MEMORY);

						// need to download file backed data again
						if(localInter.getDataSaveStatus() != CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_INVALID)
						{
							localInter.copyAllData(gameDataFromServer);
							localInter.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);

							// A descriptor with a linked file starts a download of that file. Its
							// running entry, which is the file's type, stays in the list until the
							// download callback removes it.
							if(localInter.getFile() != null)
							{
								hasFileBackedData = true;

								ArrayList reqType = new ArrayList();
								reqType.Add(localInter.getFile().getCollectionType());

								downloadFileBackedData(reqType, localInter.getFile());
							}
						}
						else
						{
							Debug.Log("local data status should be PDSS_NO_DATA");
						}
					}
					else
					{
						CSaveRestoreInterface gameDataFromLocal = GetGameData(collectionTypes[i], GameDataSource.GDS_LOCAL);
						CSaveRestoreInterface gameData = GetGameData(collectionTypes[i], GameDataSource.GDS_MEMORY);

						// No data on the server and none on disk: the profile starts empty, marked
						// LOCAL so the first Save writes it.
						if(gameDataFromLocal.getDataSaveStatus() == CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_NO_DATA)
						{
							gameData.resetAllData();
							gameData.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL);
							if(gameData.getFile() != null)
							{
								gameData.getFile().resetAllData();
								gameData.getFile().setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL);
							}
						}

						if(gameDataFromServer.getFile() != null)
						{
							// No server data means there is nothing to download, so the file type
							// that Load registered as running is released here.
							m_runningCollectionTypes.Remove(gameDataFromServer.getFile().getCollectionType());
						}
					}
				}

				if(!hasFileBackedData)
				{
					// ArrayList.Remove ignores values that are not present, so removing a
					// descriptor type that was never added does nothing.
					m_runningCollectionTypes.Remove(collectionTypes[i]);
				}
			}			
		}
		else
		{
			ArrayList reqTypes = new ArrayList();
			for(int i=0; i<collectionTypes.Length; i++)
			{
				reqTypes.Add(collectionTypes[i]);
			}

			// file : callback with file descriptor, need to remove descriptor and add actual file
			ReplaceDescriptorWithFile(ref reqTypes);
			foreach(int type in reqTypes)
			{
				m_runningCollectionTypes.Remove(type);
			}
		}
		
		if(m_runningCollectionTypes.Count == 0)
		{
			loadSaveEnd();
			CNGS.Handler.HandleProfileLoaded(callHandler, m_requestedCollectionTypes);
		}
	}

	/// <summary>
	/// Loads the server copy of each stale type into the staging buffer, starts file downloads
	/// where needed, and then decides between server, local and user choice. On failure it falls
	/// back to the local copy.
	/// </summary>
	public void HandleResponseResolveLocalServerDataConflicts(bool success)
	{
		ArrayList types = new ArrayList();
		int[] collectionTypes = GetCollectionTypesCache();
		for(int i=0; i<collectionTypes.Length; i++)
			{
			types.Add(collectionTypes[i]);
		}
		if(success)
		{
			// load server data to temp table
			resetDataBuffer(types, CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);

			Hashtable serverAttributes = GetAttributesCache();
			// 按配置触发 CNGS.Handler.HandleProfileDataConflict(pendingCollectionTypes)
			for(int i=0; i<collectionTypes.Length; i++)
			{
				CSaveRestoreInterface inter = GetGameData(collectionTypes[i], GameDataSource.GDS_SERVER);

				bool hasFileBackedData = false;
				if(inter.getBackingStoreType() == CNGSConst.BackingStoreType.BST_ATTRIBUTE)
				{
					inter.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);
					inter.setData(serverAttributes);

					if(inter.getFile() != null)
					{
						hasFileBackedData = true;
						ArrayList reqType = new ArrayList();
						reqType.Add(inter.getFile().getCollectionType());
						downloadFileBackedData(reqType, inter.getFile());
					}
				}

				if(!hasFileBackedData)
				{
					m_runningCollectionTypes.Remove(collectionTypes[i]);
				}
			}

			CNGSHandleProfileDataConflict(types);
		}
		else
		{
			// copy data buffer and respond with local copy
			UseDataFromLocal(types);

			// make server copy to stale
			InvalidateLocalData(types, false);
			
			ArrayList reqTypes = new ArrayList();
			for(int i=0; i<collectionTypes.Length; i++)
			{
				reqTypes.Add(collectionTypes[i]);
			}
			// file : callback with file descriptor, need to remove descriptor and add actual file
			ReplaceDescriptorWithFile(ref reqTypes);
			foreach(int type in reqTypes)
			{
				m_runningCollectionTypes.Remove(type);
			}
			
			if(m_runningCollectionTypes.Count == 0)
			{
				loadSaveEnd();
				CNGS.Handler.HandleProfileLoaded(false, m_requestedCollectionTypes);
			}
		}
	}
	
	// compare local and server data before return
	void CNGSHandleProfileDataConflict(ArrayList collectionsWithPotentialConflicts)
	{
		// 获取冲突集合类型
		ArrayList collectionTypesWithConflict = new ArrayList();
		// 获取待使用server数据集合
		ArrayList collectionsUseServerData = new ArrayList();
		// 获取待使用local数据集合
		ArrayList collectionsUseLocalData = new ArrayList();
		// 获取待使用server数据集合(file backed datafrom)
		ArrayList waitingToDownloadData = new ArrayList();
		
		foreach(int type in collectionsWithPotentialConflicts)
		{
			CSaveRestoreInterface localData = GetGameData(type, GameDataSource.GDS_LOCAL);
			CSaveRestoreInterface serverData = GetGameData(type, GameDataSource.GDS_SERVER);
			
			if(serverData.getFile() != null) // file backed model, perform conflict check after download file data
			{
				if(serverData.getDataSaveStatus() == CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_NO_DATA)
				{
					collectionsUseLocalData.Add(type);
				}
				else
				{
					waitingToDownloadData.Add(type);
				}
			}
			else // attribute model
			{
				if(serverData.getDataSaveStatus() == CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_NO_DATA)
				{
					collectionsUseLocalData.Add(type);
					Debug.Log("Data Conflict: FALSE (no server data exists so conflict not possible). Use local data");
				}
				else if(localData.compareAllData(serverData))
				{
					// all attributes match
					collectionsUseServerData.Add(type);
					Debug.Log("Data Conflict: FALSE (local data and server data match). Use server data");
				}
				else
				{
					// at least one attribute doesn't match
					collectionTypesWithConflict.Add(type);
					Debug.Log("Data Conflict: TRUE (local data and server data do not match). user must resolve");
				}
			}
		}
		
		// add waiting to download collectiontype to final stage collection
		if(waitingToDownloadData.Count > 0)
		{
			if(collectionTypesWithConflict.Count > 0)
			{
				collectionTypesWithConflict.AddRange(waitingToDownloadData);
			}
			else
			{
				collectionsUseLocalData.AddRange(waitingToDownloadData);
			}
		}

		// 将服务器数据和本地数据copy到持久数据中
		if(collectionsUseServerData.Count > 0)
		{
			UseDataFromServer(collectionsUseServerData);
		}

		// 将本地数据(temp)copy到持久数据中，并保存到本地
		if(collectionsUseLocalData.Count > 0)
		{
			UseDataFromLocal(collectionsUseLocalData);
			// Writes the chosen local data to disk with no server sync; Save raises its own saved
			// notification.
			Save(collectionsUseLocalData, false);
		}

		if(m_runningCollectionTypes.Count == 0)
		{
			loadSaveEnd();
			CNGS.Handler.HandleProfileDataConflict(collectionTypesWithConflict);
		}
		else
		{
			// Downloads are still running, so the conflict list is kept for
			// HandleContentFileDownloadedSelf to report when the last one ends.
			m_requestedCollectionTypes = collectionTypesWithConflict;
		}
	}

	/// <summary>
	/// On success each returned type is marked SERVER and written to disk. A failure ends the
	/// operation at once, even if other requests are still in m_runningCollectionTypes.
	/// </summary>
	public void HandleResponseSaveToServer(bool success)
	{
		int[] collectionTypes = GetCollectionTypesCache();
		
		ArrayList savedCollectionTypes = new ArrayList();
		ArrayList failedCollectionTypes = new ArrayList();
		
		if(success)
		{
			for(int i=0; i<collectionTypes.Length; i++)
			{
				savedCollectionTypes.Add(collectionTypes[i]);
				
				CSaveRestoreInterface gameData = GetGameData(collectionTypes[i], GameDataSource.GDS_MEMORY);
				gameData.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);
				// switch file backed and save back to file system
				if(gameData.getFile() != null && gameData is CProfileDataDescriptor)
				{
					CProfileDataDescriptor inter = (CProfileDataDescriptor)gameData;
					inter.switchAB();
				}
				if(!saveToFileSystem(gameData))
				{
					// handle error
					failedCollectionTypes.Add(collectionTypes[i]);
				}
				
				m_runningCollectionTypes.Remove(collectionTypes[i]);
			}
		}
		if(success)
		{
			if(m_runningCollectionTypes.Count == 0)
			{
				loadSaveEnd();
				CNGS.Handler.HandleProfileSaved(true, m_requestedCollectionTypes);
			}
		}
		else
		{
			loadSaveEnd();
			CNGS.Handler.HandleProfileSaved(false, m_requestedCollectionTypes);
		}
	}

	/// <summary>
	/// Returns true when a request was started or when failure was already reported. If any
	/// attribute-backed type in memory is INVALID, a failed save is reported and nothing is sent.
	/// </summary>
	bool SyncWithServer(ArrayList collectionsNeedSyncWithServer)
	{
		bool ret;
		if(isLocalDataValid(collectionsNeedSyncWithServer))
		{
			// load successfully, save from game data
			ret = false;
			bool hasFileBackedData = false;

			m_pendingCollectionTypes.Clear();
			ArrayList gameAttributes = new ArrayList();

			// put attribute backing store collection types in pending and
			// put file data backing store collection types in pending until upload is successful
			foreach (int collectionType in collectionsNeedSyncWithServer)
			{
				CSaveRestoreInterface gameData = GetGameData (collectionType, GameDataSource.GDS_MEMORY);
				if(gameData.getBackingStoreType() == CNGSConst.BackingStoreType.BST_ATTRIBUTE)
				{
					m_pendingCollectionTypes.Add(collectionType);
				}
				else if(gameData.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
				{
					hasFileBackedData = true;
					if(CNGS.LocalUser.IsValid())
					{
						ArrayList type = new ArrayList();
						type.Add(collectionType);
						if(uploadFileBackedData(type))
						{
							ret = true;
							m_runningCollectionTypes.Add(collectionType);
						}
					}
				}
			}

			// pending attributes are not yet ready for syncing to server
			// syncing with server must wait until the backing file has been uploaded and has bytes in the content file
			if(!ret)
			{
				// File-backed data was present but no upload started, so the save fails rather
				// than sending attributes that point at content the server does not have.
				if(hasFileBackedData)
				{
					loadSaveEnd();
					CNGS.Handler.HandleProfileSaved(false, collectionsNeedSyncWithServer);
				} 
				else
				{
					// save data to server
					foreach (int collectionType in collectionsNeedSyncWithServer)
					{
						CSaveRestoreInterface gameData = GetGameData (collectionType, GameDataSource.GDS_MEMORY);
						if(gameData.getBackingStoreType() == CNGSConst.BackingStoreType.BST_ATTRIBUTE)
						{
							gameData.getAllData (gameAttributes);
							m_runningCollectionTypes.Add (collectionType);
						}
					}
				}
			}
			// When an upload started, gameAttributes is still empty, so this send is skipped and
			// the attributes go later from HandleContentFileUploaded.
			if(gameAttributes.Count > 0)
			{
				saveToServer(collectionsNeedSyncWithServer, gameAttributes);
				ret = true;
			}
		} 
		else
		{
			// load local data failed, wait for server data toload and bail on save to server
			ret = true;
			loadSaveEnd();
			CNGS.Handler.HandleProfileSaved(false, collectionsNeedSyncWithServer);
		}

		return ret;
	}

	void saveToServer(ArrayList collectionTypes, ArrayList attributesArray)
	{
		int size = attributesArray.Count;
		IntPtr[] ptArray = new IntPtr[size];
		
		for(int i=0; i<size; i++)
		{
			ptArray[i] = ((CNGSAttribute)attributesArray[i]).m_ptr;
		}
		
		CProfileManager_saveToServer(m_ptr,(int[])(collectionTypes.ToArray(typeof(int))),collectionTypes.Count, ptArray, ptArray.Length);
	}

	/// <summary>
	/// For a descriptor type d that matches type 5, the owning entry at 5 is copied first, and then
	/// src and des move to the descriptors of 5, which are copied too. For a plain type, the linked
	/// descriptors are copied before the entries.
	/// </summary>
	void copyDataBuffer(ArrayList collectionTypes, Hashtable pDestination, Hashtable pSource)
	{		
		foreach(int type in collectionTypes)
		{
			int collectionType = type;

			// collectiontype is for file descriptor
			if(CSaveRestoreInterface.IsDescriptorType(type))
			{
				collectionType = CSaveRestoreInterface.GetMatchedType(collectionType);
			}

			if(pSource.Contains(collectionType) && pDestination.Contains(collectionType))
			{
				CSaveRestoreInterface src = (CSaveRestoreInterface)pSource[collectionType];
				CSaveRestoreInterface des = (CSaveRestoreInterface)pDestination[collectionType];

				if(CSaveRestoreInterface.IsDescriptorType(type))
				{
					des.copyAllData(src);

					src = src.getDescriptor();
					des = des.getDescriptor();
				}

				if(src.getDescriptor() != null && des.getDescriptor() != null)
				{
					des.getDescriptor().copyAllData(src.getDescriptor());
				}

				// copy CollectionType backing data buffer
				if(src.getCollectionType() == des.getCollectionType())
				{
					des.copyAllData(src);
				}
			}
		}
	}

	/// <summary>
	/// Clears the output list first. A type counts as a conflict if either side is INVALID or their
	/// data differs.
	/// </summary>
	void compareDataBuffers(ArrayList collectionTypesToCompare, Hashtable pBuffer1, Hashtable pBuffer2, ArrayList collectionsWithDataConflicts)
	{
		collectionsWithDataConflicts.Clear();
		
		foreach(int type in collectionTypesToCompare)
		{
			// assume data uniqueness is governed by collectionType only
			CSaveRestoreInterface inter1 = (CSaveRestoreInterface)pBuffer1[type];
			CSaveRestoreInterface inter2 = (CSaveRestoreInterface)pBuffer2[type];
			
			// no need to compare if either interface has been marked invalid
			if(inter1.getDataSaveStatus() == CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_INVALID || inter2.getDataSaveStatus() == CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_INVALID)
			{
				// treat as conflict
				collectionsWithDataConflicts.Add(type);
			}
			else if(!inter1.compareAllData(inter2))
			{
				// add to conflict list
				collectionsWithDataConflicts.Add(type);
			}
		}
	}

	// set status to no data
	void resetDataBuffer(ArrayList collectionTypes, CSaveRestoreInterface.ProfileDataSaveStatus bufferToReset)
	{
		Hashtable buffer = null;
		switch (bufferToReset) {
		case CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL:
			buffer = m_gameDataFromLocalTemp;
			break;
		case CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER:
			buffer = m_gameDataFromServerTemp;
			break;
		default:
			buffer = m_gameData;
			break;
			}

		foreach(int type in collectionTypes)
		{
			int collectionType = type;

			// collectiontype is for file descriptor, need to check the matched type
			if(CSaveRestoreInterface.IsDescriptorType(type))
			{
				collectionType = CSaveRestoreInterface.GetMatchedType(collectionType);
			}
			if(buffer.Contains(collectionType))
			{
				CSaveRestoreInterface storage = (CSaveRestoreInterface)buffer[collectionType];

				// handle file descriptor
				if(CSaveRestoreInterface.IsDescriptorType(type))
				{
					storage.resetAllData();
					storage = storage.getDescriptor();
				}

				// reset collectionType buffer
				// storage could be null(messaged backed data does not have descriptor)
				if(storage != null)
				{
					storage.resetAllData();
				}
			}
		}
	}
	
	/// <summary>
	/// File-backed types are skipped; the result is false as soon as one attribute-backed type in
	/// memory is INVALID. Types that were never registered are ignored.
	/// </summary>
	bool isLocalDataValid(ArrayList collectionTypes)
	{
		bool ret = true;
		foreach(int collectionType in collectionTypes)
		{
			if(m_gameData.Contains(collectionType))
			{
				CSaveRestoreInterface gameData = GetGameData(collectionType, GameDataSource.GDS_MEMORY);

				// skip file backed data
				if(gameData.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
				{
					continue;
				}
				else if(gameData.getDataSaveStatus() == CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_INVALID)
				{
					ret = false;
					break;
				}
			}
		}
		return ret;
	}

	public bool InvalidateLocalData(ArrayList collectionTypes, bool resetInMemory)
	{
		bool ret = true;
		foreach(int collectionType in collectionTypes)
		{
			CSaveRestoreInterface gameData = GetGameData(collectionType, GameDataSource.GDS_MEMORY);

			// sync with file system
			if(CNGS.LocalUser.GetClientID () != -1)
			{
				// if status not valid, need to reload local data
				if(gameData.getDataSaveStatus() == CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_NO_DATA)
				{
					if(LoadFromFileSystem(collectionType, CNGS.LocalUser.GetClientID()))
					{
						CSaveRestoreInterface gameDataFromLocal = GetGameData (collectionType, GameDataSource.GDS_LOCAL);
						gameData.copyAllData (gameDataFromLocal);
					}
				}

				gameData.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_INVALID);
				if(!saveToFileSystem(gameData))
				{
					ret = false;
				}
			}
			else
			{
				ret = false;
			}
			
			if(resetInMemory)
			{
				gameData.resetAllData();
				if(gameData.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE && gameData.getDescriptor() != null)
				{
					gameData.getDescriptor().resetAllData();
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Reads every registered type from the anonymous store (client -1), copies it into memory, and
	/// writes it under the current user marked INVALID, so the next load reconciles it with the
	/// server before the anonymous copy is deleted.
	/// </summary>
	bool AnonymousLocalDataPromote()
	{
		ArrayList types = new ArrayList();
		GetAllRegisteredCollections(types);
		foreach(int collectionType in types)
		{
			LoadFromFileSystem(collectionType, -1);
		}
		UseDataFromLocal(types);
		InvalidateLocalData(types, false);

		AnonymousLocalDataDelete();

		return true;
	}

	// Deletes the Anonymous Local User Profile data from the data store 
	bool AnonymousLocalDataDelete()
	{
		return CProfileManager_anonymousLocalDataDelete(m_ptr);
	}

	// Checks whether user profile data exists for the Anonymous Local User
	bool AnonymousLocalDataExists() 
	{
		return DataExistsForUser(-1);
	}

	// Checks whether user profile data exists for the associated User and ClientId
	bool DataExistsForUser(int clientId)
	{
		bool ret = false;
		bool backingStoreStatus = CProfileManager_dataExistsForUser(m_ptr, clientId);
		if(backingStoreStatus)
		{
			foreach(DictionaryEntry item in m_gameData)
			{
				CSaveRestoreInterface gameData = GetGameData((int)item.Key, GameDataSource.GDS_MEMORY);
				if(CProfileManager_contentExistsWithinDir(m_ptr, clientId, gameData.getFileName()))
				{
					ret = true;
					break;
				}
			}
		}
		
		return !backingStoreStatus ? false : ret;
	}

	bool isAvailable()
	{
		// A free profile is not enough when file-backed types are registered; the content manager
		// must also be idle, because loads and saves use it for file transfers.
		return !IsBusy() && (m_dataDescriptors.Count <= 0 || CNGSContentManager.GetContentManagerStatus() == CNGSContentManager.ContentManagerStatus.CMS_IDLE); 
	}

	void loadSaveStart()
	{
		CNGSContentManager.Lock ();
	}

	void loadSaveEnd()
	{
		CNGSContentManager.Unlock();
	}

	/// <summary>
	/// Each file-backed type is replaced by its descriptor type, which is appended to the end; i--
	/// lets the item that moved into slot i be checked. Example: [5, 7] with 5 file-backed and
	/// descriptor type d becomes [7, d]. d is checked too and replaced only if its own entry is
	/// file-backed.
	/// </summary>
	void ReplaceFileWithDescriptor(ref ArrayList cts)
	{
		for (int i = 0; i < cts.Count; i++) {
			CSaveRestoreInterface gameData = GetGameData ((int)cts[i], GameDataSource.GDS_MEMORY);
			if (gameData.getBackingStoreType () == CNGSConst.BackingStoreType.BST_FILE) {
				CSaveRestoreInterface descriptor = gameData.getDescriptor ();
				if (descriptor != null) {
					cts.RemoveAt (i--);
					cts.Add (descriptor.getCollectionType ());
				}
			}
		}
	}

	/// <summary>
	/// The reverse mapping: an attribute-backed entry with a linked file, which is a descriptor, is
	/// replaced by the file's type, using the same remove-and-append walk as
	/// ReplaceFileWithDescriptor.
	/// </summary>
	void ReplaceDescriptorWithFile(ref ArrayList cts)
	{
		for (int i = 0; i < cts.Count; i++) {
			CSaveRestoreInterface gameData = GetGameData ((int)cts[i], GameDataSource.GDS_MEMORY);
			if (gameData.getBackingStoreType () == CNGSConst.BackingStoreType.BST_ATTRIBUTE) {
				CSaveRestoreInterface p_file = gameData.getFile ();
				if (p_file != null) {
					cts.RemoveAt (i--);
					cts.Add (p_file.getCollectionType ());
				}
			}
		}
	}

	/// <summary>
	/// Only the last type's result is returned. The upload is registered in uploadFiles under its
	/// remote name before the native call, so the callback can find it.
	/// </summary>
	bool uploadFileBackedData(ArrayList collectionTypes)
	{
		bool retVal = false;

		foreach(int type in collectionTypes)
		{
			CSaveRestoreInterface p_gamedata = GetGameData(type, GameDataSource.GDS_MEMORY);
			string uploadName = p_gamedata.getFileName();

			// need to change file name to associated descriptor
			CProfileDataDescriptor descriptor = (CProfileDataDescriptor)(p_gamedata.getDescriptor());
			if(descriptor != null)
			{
				// The upload goes to the slot the descriptor is not pointing at now: the slot is
				// switched, read and switched back, so the descriptor is left unchanged. For a
				// file named F and a slot character c, the remote name is F + "." + c.
				descriptor.switchAB();
				uploadName += "." + (char)descriptor.getAB();
				descriptor.switchAB();
			}

			uploadFiles[uploadName] = p_gamedata;
			retVal = CProfileManager_uploadFileBackedData(m_ptr, uploadName, p_gamedata.getFileName());
		}

		return retVal;
	}

	// download file backed data, use its descriptor
	bool downloadFileBackedData(ArrayList collectionTypes, CSaveRestoreInterface destGameData)
	{
		bool retVal = false;

		string downloadName = destGameData.getFileName();

		CProfileDataDescriptor descriptor = (CProfileDataDescriptor)(destGameData.getDescriptor());
		if(descriptor != null)
		{
			// Downloads use the slot the descriptor points at now, without switching, because that
			// is the copy last confirmed by the server.
			downloadName += "." + (char)descriptor.getAB();
		}
		downloadFiles[downloadName] = destGameData;

		retVal = CProfileManager_downloadFileBackedData(m_ptr, downloadName);

		return retVal;
	}

	bool downloadFileBackedDataFriend(CSaveRestoreInterface friendData, CNGSRemoteUser friend)
	{
		bool retVal = false;

		string downloadName = friendData.getFileName();
		
		CProfileDataDescriptor descriptor = (CProfileDataDescriptor)(friendData.getDescriptor());
		if(descriptor != null)
		{
			downloadName += "." + (char)descriptor.getAB();
		}
		downloadFriendFile = friendData;
		downloadFriend = friend;
		
		retVal = CProfileManager_downloadFileBackedDataFriend(m_ptr, downloadName, friend.m_ptr);
		
		return retVal;
	}

	/// <summary>
	/// Runs when the content manager finishes an upload. Uploads not started by this profile are
	/// not found in uploadFiles and are ignored.
	/// </summary>
	public void HandleContentFileUploaded(bool success)
	{
		CSaveRestoreInterface uploadFile = (CSaveRestoreInterface)uploadFiles[CNGSContentManager.GetCurrentFileName()];
		if(uploadFile == null)
			return;

		if(uploadFile.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
		{
			CProfileDataDescriptor descriptor = (CProfileDataDescriptor)(uploadFile.getDescriptor());
			
			string fileName = CNGSContentManager.GetCurrentFileName();
			// The remote name is the file name plus "." and one slot character, so dropping the
			// last two characters gives back the local file name.
			fileName = fileName.Substring(0, fileName.Length-2);
			if(uploadFile.getFileName().Equals(fileName))
			{
				if(success)
				{
					uploadFile.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);
					bool saved = saveToFileSystem(uploadFile);
					if(saved && descriptor != null)
					{
						ArrayList type = new ArrayList();
						type.Add(descriptor.getCollectionType());
						
						// now sync pending attribute with server
						descriptor.switchAB();
						if(isLocalDataValid(type))
						{
							ArrayList gameAttributes = new ArrayList();
							foreach(int collectionType in m_pendingCollectionTypes)
							{
								CSaveRestoreInterface gameData = GetGameData (collectionType, GameDataSource.GDS_MEMORY);
								if(gameData.getBackingStoreType() == CNGSConst.BackingStoreType.BST_ATTRIBUTE)
								{
									gameData.getAllData (gameAttributes);
									m_runningCollectionTypes.Add (collectionType);
									type.Add(collectionType);
								}
							}
							m_pendingCollectionTypes.Clear();

							// add file descriptor in running collection array
							descriptor.getAllData(gameAttributes);
							// The descriptor type is added to the running list so the operation
							// stays open until HandleResponseSaveToServer confirms the attribute
							// save.
							m_runningCollectionTypes.Add (descriptor.getCollectionType ());

							if(gameAttributes.Count > 0)
							{
								saveToServer(type, gameAttributes);
							}
						}
						descriptor.switchAB();
					}
				}
			}
		}
		
		// remove file 
		m_runningCollectionTypes.Remove(uploadFile.getCollectionType());
		
		if(m_runningCollectionTypes.Count == 0)
		{
			loadSaveEnd();
			CNGS.Handler.HandleProfileSaved(success, m_requestedCollectionTypes);
		}
	}

	public void HandleContentFileDownloadedSelf(bool success)
	{
		CSaveRestoreInterface downloadFile = (CSaveRestoreInterface)downloadFiles[CNGSContentManager.GetCurrentFileName()];
		if(downloadFile == null)
			return;
		// Both entries are looked up by the downloaded entry's type. Comparing references below
		// shows whether this download came from a plain load (memory entry) or from conflict
		// handling (server staging entry).
		CSaveRestoreInterface serverFile = GetGameData(downloadFile.getCollectionType(), GameDataSource.GDS_SERVER);
		CSaveRestoreInterface localFile = GetGameData(downloadFile.getCollectionType(), GameDataSource.GDS_MEMORY);
		
		if(downloadFile.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
		{

			string fileName = CNGSContentManager.GetCurrentFileName();
			fileName = fileName.Substring(0, fileName.Length-2);
			if(fileName.Equals(serverFile.getFileName()))
			{
				if(!success)
				{
					// A failed download leaves the server copy marked LOCAL, so its contents are
					// not treated as server data.
					serverFile.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_LOCAL);
				}
				else
				{
					serverFile.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);
					Hashtable cacheData = GetAttributesCache();
					serverFile.setAllData(cacheData);

					if(downloadFile == localFile)
					{
						// if downloadfile = localfile, it means load from server
						localFile.copyAllData(serverFile);
						localFile.setDataSaveStatus(CSaveRestoreInterface.ProfileDataSaveStatus.PDSS_SERVER);
						saveToFileSystem(localFile);
					}
				}
			}
		}
		m_runningCollectionTypes.Remove(downloadFile.getCollectionType());
		if(m_runningCollectionTypes.Count == 0)
		{
			loadSaveEnd();
			// A plain load or any failure reports a completed load. A download started during
			// conflict handling reports the conflict list that CNGSHandleProfileDataConflict
			// stored in m_requestedCollectionTypes.
			if(downloadFile == localFile || !success)
			{
				CNGS.Handler.HandleProfileLoaded(success, m_requestedCollectionTypes);
			}
			else if(downloadFile == serverFile)
			{
				// server data exists, handle conflict
				
				CNGS.Handler.HandleProfileDataConflict(m_requestedCollectionTypes);
			}
		}
	}

	/// <summary>
	/// Fills only the single tracked friend collection. The friend-loaded notification is raised on
	/// both success and failure, and the content manager lock is then released directly.
	/// </summary>
	public void HandleContentFileDownloadedFriend(bool success)
	{
		if(downloadFriendFile == null)
			return;

		if(downloadFriendFile.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
		{
			string fileName = CNGSContentManager.GetCurrentFileName();
			fileName = fileName.Substring(0, fileName.Length-2);
			if(fileName.Equals(downloadFriendFile.getFileName()))
			{
				if(success)
				{
					// retrieve data from file attributes and assign to data backing in cnginterface
					Hashtable cacheData = GetAttributesCache();
					downloadFriendFile.setAllData(cacheData);
				}
			}
		}
		CNGS.Handler.HandleLoadedFriendData(success, downloadFriend);
		CNGSContentManager.Unlock();
	}
};
