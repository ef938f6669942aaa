/*
 * Base for data collections that are saved and restored as flat attribute lists. Common fields
 * (collection type, save status, version, backing store) are stored under keys prefixed with the
 * subclass's collection name. The public getAllData, setAllData, compareAllData, copyAllData and
 * resetAllData handle those fields first and then delegate to the abstract per-subclass methods.
 * Collection types below BASE_COLLECTION_TYPE are descriptors, each paired with a file type
 * mirrored above that base, and an instance can hold references to its paired descriptor or file
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public abstract class CSaveRestoreInterface
{
	public static int BASE_COLLECTION_TYPE = 1000;
	
	// profile data save status
	public enum ProfileDataSaveStatus
	{
		PDSS_NO_DATA = 0,				// no data for the profile
		PDSS_LOCAL,						// data is saved locally
		PDSS_SERVER,					// data is saved on server
		/// <summary>
		/// NUM_PDSS equals 3, the count of real statuses, so PDSS_INVALID gets 4 and sits outside
		/// that range.
		/// </summary>
		NUM_PDSS,
		PDSS_INVALID					// invalid status (used when request client data but not available)
						
	}
	
	private static string COLLECTIONTYPE = "COLLECTIONTYPE";
	private static string DATASAVESTATUS = "DATASAVESTATUS";
	private static string VERSION = "VERSION";
	private static string BACKINGSTORE = "BACKINGSTORE";

	private int CURRENT_VERSION;
	
	public static int GetMatchedType(int collectionType)
	{
		// Mirrors a type around BASE_COLLECTION_TYPE: with base 1000, type 5 maps to 1994 and 1994
		// maps back to 5, while 999 maps to 1000. Descriptor types 0 to 999 therefore pair
		// one-to-one with file types 1999 down to 1000.
		return BASE_COLLECTION_TYPE * 2 - collectionType - 1;
	}
	
	public static bool IsDescriptorType(int collectionType)
	{
		return (collectionType < BASE_COLLECTION_TYPE);
	}
	
	// desc and file
	private CSaveRestoreInterface m_fileDesc;
	private CSaveRestoreInterface m_descFile;
	
	// common data
	protected ProfileDataSaveStatus m_dataSaveStatus;
	protected int m_collectionType;
	protected int m_version;
	protected CNGSConst.BackingStoreType m_bstBackingStoreType;

	public CSaveRestoreInterface(int collectionType, int currentVersion)
	{
		// resetCommonData runs before CURRENT_VERSION is assigned, so it sets m_version from the
		// field's default of 0; the later assignment of m_version is what gives the right version.
		resetCommonData();
		m_dataSaveStatus = ProfileDataSaveStatus.PDSS_NO_DATA;
		m_collectionType = collectionType;
		CURRENT_VERSION = currentVersion;
		m_version = CURRENT_VERSION;
		m_bstBackingStoreType = CNGSConst.BackingStoreType.BST_ATTRIBUTE;
		m_fileDesc = null;
		m_descFile = null;
	}
	
	public CSaveRestoreInterface(int collectionType, int currentVersion, CNGSConst.BackingStoreType bst)
	{
		resetCommonData();
		m_dataSaveStatus = ProfileDataSaveStatus.PDSS_NO_DATA;
		m_collectionType = collectionType;
		CURRENT_VERSION = currentVersion;
		m_version = CURRENT_VERSION;
		m_bstBackingStoreType = bst;
		m_fileDesc = null;
		m_descFile = null;
	}
	
	public CSaveRestoreInterface(CSaveRestoreInterface srcData)
	{
		resetCommonData();
		// Only type, version and backing store come from srcData. The status restarts at
		// PDSS_NO_DATA, the descriptor and file links stay null, and subclass data is not copied
		// here.
		m_dataSaveStatus = ProfileDataSaveStatus.PDSS_NO_DATA;
		m_collectionType = srcData.m_collectionType;
		CURRENT_VERSION = srcData.CURRENT_VERSION;
		m_version = CURRENT_VERSION;
		m_bstBackingStoreType = srcData.m_bstBackingStoreType;
	}
	
	public void setBackingStoreType(CNGSConst.BackingStoreType bst)
	{
		m_bstBackingStoreType = bst;
	}
	
	public CNGSConst.BackingStoreType getBackingStoreType()
	{
		return m_bstBackingStoreType;
	}
	
	// called when JSON data couldn't be read
	public void dataNotFound()
	{
		Debug.Log("JSON data not found to populate collection type " + m_collectionType);

		m_dataSaveStatus = ProfileDataSaveStatus.PDSS_NO_DATA;
	}
	
	// member access functions
	public int getCollectionType()
	{
		return m_collectionType;
	}
	
	public ProfileDataSaveStatus getDataSaveStatus()
	{
		return m_dataSaveStatus;
	}
	
	public void setDataSaveStatus(ProfileDataSaveStatus status)
	{
		m_dataSaveStatus = status;
	}
	
	// reset data
	public void resetCommonData()
	{
		m_dataSaveStatus = ProfileDataSaveStatus.PDSS_NO_DATA;
		m_version = CURRENT_VERSION;
	}
	
	public void resetAllData()
	{
		resetCommonData();
		resetData();
	}
	
	// comparision
	public bool compareAllData(CSaveRestoreInterface srcData)
	{
		bool retVal = true;
		
		// Save status and backing store are not compared, and compareData is called only when type
		// and version already match.
		if(m_collectionType != srcData.m_collectionType || m_version != srcData.m_version)
		{
			retVal = false;
		}
		
		if(retVal && !(compareData(srcData)))
		{
			retVal = false;
		}
		
		return retVal;
	}
	
	// copy operation
	public bool copyAllData(CSaveRestoreInterface srcData)
	{
		// Unlike the copy constructor, this also takes the save status, but it leaves the
		// descriptor and file links untouched; the result is whatever copyData reports.
		m_collectionType = srcData.m_collectionType;
		m_dataSaveStatus = srcData.m_dataSaveStatus;
		m_version = srcData.m_version;
		m_bstBackingStoreType = srcData.m_bstBackingStoreType;
		
		return copyData(srcData);
	}
	
	// data access functions: update CSaveRestoreInterface and attributes
	public void getAllData(ArrayList attributes)
	{
		string coll = getTokenNameFor(COLLECTIONTYPE);
		string datastatus = getTokenNameFor(DATASAVESTATUS);
		string version = getTokenNameFor(VERSION);
		string bst =  getTokenNameFor(BACKINGSTORE);
		
		// Each key is the collection name, an underscore and the token, so a collection named abc
		// writes abc_VERSION. Every attribute is also given m_collectionType as its third
		// argument.
		CNGSAttribute collAttr = new CNGSAttribute(coll, m_collectionType, m_collectionType);
		CNGSAttribute statusAttr = new CNGSAttribute(datastatus, (int)m_dataSaveStatus, m_collectionType);
		CNGSAttribute versionAttr = new CNGSAttribute(version, m_version, m_collectionType);
		CNGSAttribute bstAttr = new CNGSAttribute(bst, (int)m_bstBackingStoreType, m_collectionType);
		attributes.Add(collAttr);
		attributes.Add(statusAttr);
		attributes.Add(versionAttr);
		attributes.Add(bstAttr);
		
		getData(attributes);
	}
	
	public void setAllData(Hashtable attributes)
	{
		// Resetting first leaves any field missing from the table at its default.
		resetAllData();
		
		string coll = getTokenNameFor(COLLECTIONTYPE);
		string datastatus = getTokenNameFor(DATASAVESTATUS);
		string version = getTokenNameFor(VERSION);
		string bst = getTokenNameFor(BACKINGSTORE);

		
		if(attributes.ContainsKey(coll))
		{
			m_collectionType= ((CNGSAttribute)attributes[coll]).getVal_int32();
		}
		else
		{
			// Each missing key calls dataNotFound, which sets the status to PDSS_NO_DATA. The
			// version and backing-store checks run after the status is read, so a missing one of
			// those discards a status just loaded from the table.
			dataNotFound();
		}
		
		if(attributes.ContainsKey(datastatus))
		{
			m_dataSaveStatus =  (ProfileDataSaveStatus) ((CNGSAttribute)attributes[datastatus]).getVal_int32();
		}
		else
		{
			dataNotFound();
		}
		
		
		if(attributes.ContainsKey(version))
		{
			m_version = ((CNGSAttribute)attributes[version]).getVal_int32();
		}
		else
		{
			dataNotFound();
		}
		
		
		if(attributes.ContainsKey(bst))
		{
			m_bstBackingStoreType = (CNGSConst.BackingStoreType) ((CNGSAttribute)attributes[bst]).getVal_int32();
		}
		else
		{
			dataNotFound();
		}
		
		setData(attributes);
	}
	
	public string getTokenNameFor(string token)
	{
		return getCollectionName() + "_" + token; 
	}
	
	public string getFileName()
	{
		return getCollectionName() + ".dat";
	}

	// descriptor and file
	public void setDescriptor(CSaveRestoreInterface desc)
	{
		m_fileDesc = desc;
	}
	
	public CSaveRestoreInterface getDescriptor()
	{
		return m_fileDesc;
	}
	
	public void setFile(CSaveRestoreInterface file)
	{
		m_descFile = file;
	}
	
	public CSaveRestoreInterface getFile()
	{
		return m_descFile;
	}
	
	// virtual functions	
	abstract public string getCollectionName();
	abstract public void resetData();
	abstract public void getData(ArrayList attributes);
	abstract public void setData(Hashtable attributes);
	abstract public bool compareData(CSaveRestoreInterface srcData);
	abstract public bool copyData(CSaveRestoreInterface srcData);
};
