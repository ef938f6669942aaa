/*
 * Maps three player fields to token-keyed CNGSAttribute entries and back for a save/restore
 * collection: getData appends one attribute per field to a list, and setData clears the fields,
 * then reads each one whose token is in the table. compareData and copyData treat the source as a
 * TESTAttributeData, so the cast throws for any other subclass. TESTFriendAttributeData builds one
 * such object for a friend and registers it with its base.
 */
using UnityEngine;
using System.Collections;

public class TESTAttributeData : CSaveRestoreInterface
{
	static string COLLECTION_NAME = "TESTATTRIBUTEDATA";
	static string NAME = "NAME";
	static string LEVEL = "LEVEL";
	static string SCORE = "SCORE";

    static int ATTRIBUTE_DATA_CURRENT_VERSION = 1;
    /// <summary>
    /// Offset 1 from the base type keeps this collection distinct from TESTFileData, which uses
    /// offset 2.
    /// </summary>
    public static int COLLECTION_TYPE = BASE_COLLECTION_TYPE + 1;

	public string m_name;
	public short m_level;			
	public int m_score;		

    public TESTAttributeData()
        : base(COLLECTION_TYPE, ATTRIBUTE_DATA_CURRENT_VERSION)
    {
        // Called here so a new object starts with an empty name and a zero level and score, the
        // same state setData starts from.
        resetData();
    }

    public override string getCollectionName()
    {
        return COLLECTION_NAME;
    }

    public override void resetData()
    {
		m_name = string.Empty;
		m_level = 0;
		m_score = 0;
    }

    public override void getData(System.Collections.ArrayList attributes)
    {
        // Map instance members to string attribute equivalents
        string nameToken = getTokenNameFor(NAME);
		string levelToken = getTokenNameFor(LEVEL);
		string scoreToken = getTokenNameFor(SCORE);
		
		CNGSAttribute nameAttr = new CNGSAttribute(nameToken, m_name, false, m_collectionType);
		CNGSAttribute levelAttr = new CNGSAttribute(levelToken, m_level, m_collectionType);
		CNGSAttribute scoreAttr = new CNGSAttribute(scoreToken, m_score, m_collectionType);

        // Add string attributes to passed in arrayList
		attributes.Add(nameAttr);
		attributes.Add(levelAttr);
		attributes.Add(scoreAttr);
	}

    public override void setData(System.Collections.Hashtable attributes)
    {
        // Reset all global values
        resetData();

        // Map instance members to string attribute equivalents
        string nameToken = getTokenNameFor(NAME);
		string levelToken = getTokenNameFor(LEVEL);
		string scoreToken = getTokenNameFor(SCORE);
		

        // Add attribute & value to respective class member
        if(attributes.ContainsKey(nameToken))
        {
			m_name = ((CNGSAttribute)attributes[nameToken]).getVal_string();
		}
		else
		{
			// A missing token leaves the field at its reset value, so dataNotFound can run up to
			// three times in one call.
			dataNotFound();
		}
		
		if(attributes.ContainsKey(levelToken))
		{
			// Read as a 16-bit value to match the short field.
			m_level = ((CNGSAttribute)attributes[levelToken]).getVal_int16();
		}
		else
		{
			dataNotFound();
		}
		
		if(attributes.ContainsKey(scoreToken))
		{
			m_score = ((CNGSAttribute)attributes[scoreToken]).getVal_int32();
		}
		else
		{
			dataNotFound();
		}
    }

    public override bool compareData(CSaveRestoreInterface srcData)
    {
        TESTAttributeData testData = (TESTAttributeData)srcData;

        // String inequality compares contents, so two equal names from different sources still
        // match.
        if (m_name != testData.m_name)
            return false;
		if (m_level != testData.m_level)
			return false;
		if (m_score != testData.m_score)
			return false;
        
		// All datamembers are equal
        return true;
    }

    public override bool copyData(CSaveRestoreInterface srcData)
    {
        TESTAttributeData testData = (TESTAttributeData)srcData;
		m_name = testData.m_name;
		m_level = testData.m_level;
		m_score = testData.m_score;

        return true;
    }
}

public class TESTFriendAttributeData : CProfileFriendInterface
{
	public enum ProccessState { STATE_PROCESSING = 1, STATE_LOADED = 2, STATE_PROCESS_FAILED = 3 }
	public TESTAttributeData	m_data1;
	/// <summary>
	/// Starts at 0, which matches none of the ProccessState values.
	/// </summary>
	public int state = 0;
	
	public TESTFriendAttributeData(CNGSRemoteUser friend) : base(friend)
	{
        m_data1 = new TESTAttributeData();

		RegisterFriendDataInterface(m_data1);
	}

}
