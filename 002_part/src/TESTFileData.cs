using UnityEngine;
using System.Collections;
using CNGSDefines;

public class TESTFileData : CSaveRestoreInterface
{
	static string COLLECTION_NAME = "TESTFILEDATA";
	static string DATA = "DATA";

    static int FILE_DATA_CURRENT_VERSION = 1;
    public static int COLLECTION_TYPE = BASE_COLLECTION_TYPE + 2;

	public byte[] m_data;     // No Strings allowed here, only byte array

	public TESTFileData() : 
        base(COLLECTION_TYPE, FILE_DATA_CURRENT_VERSION, CNGSConst.BackingStoreType.FILE_SYSTEM)
    {
        resetData();
    }

    public override string getCollectionName()
    {
        return COLLECTION_NAME;
    }

    public override void resetData()
    {
		m_data = null;
    }

    public override void getData(System.Collections.ArrayList attributes)
    {
        // Map instance members to string attribute equivalents
		string dataToken = getTokenNameFor(DATA);
		
		CNGSAttribute dataAttr = new CNGSAttribute(dataToken, m_data,
				(null == m_data) ? 0 : m_data.Length, m_collectionType);
		attributes.Add(dataAttr);
	}

    public override void setData(System.Collections.Hashtable attributes)
    {
        // Reset all global values
        resetData();

        // Map instance members to string attribute equivalents
        string dataToken = getTokenNameFor(DATA);

        // Add attribute & value to respective class member
        if(attributes.ContainsKey(dataToken))
        {
			CNGSAttribute cngsAttr = (CNGSAttribute)attributes[dataToken];
			
			int data_length = cngsAttr.getVal_base64(null);
			m_data = new byte[data_length];
			cngsAttr.getVal_base64(m_data);
		}
		else
		{
			dataNotFound();
		}
    }

    public override bool compareData(CSaveRestoreInterface srcData)
    {
       	TESTFileData cngsData = (TESTFileData)srcData;

	   	if (null != m_data && null != cngsData.m_data)
	   	{
		   	//only length test for now
	      	if (m_data.Length != cngsData.m_data.Length)
				return false;
	   	}
	   	else if (m_data != cngsData.m_data)
	      	return false;

		return true;
    }

    public override bool copyData(CSaveRestoreInterface srcData)
    {
		TESTFileData cngsData = (TESTFileData)srcData;

        setData(cngsData.m_data);
        return true;
    }

	//set data will copy data from input args
	//set to null if input is null
	public void setData(byte[] data)
	{
		if ( null != data )
		{
			m_data = (byte[])data.Clone();
		}
		else
		{
			m_data = null;
		}
	}
}
