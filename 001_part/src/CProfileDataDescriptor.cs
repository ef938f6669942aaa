/*
 * Keeps an A/B flag for one profile collection and reads and writes it as a single attribute keyed
 * by the token name of "ABFLAG". With a file attached, its collection name comes from that file's
 * name; setData resets to A first, so a missing key leaves the flag at A.
 */
using UnityEngine;
using System.Collections;

public class CProfileDataDescriptor : CSaveRestoreInterface
{
    private static string ABFLAG = "ABFLAG";
    private static int DATADESC_CURRENT_VERSION = 1;

    public int m_abFlag;

    public CProfileDataDescriptor():base(-1, DATADESC_CURRENT_VERSION)
    {
        resetData();
    }

    public void setCollectionType(int type)
    {
        m_collectionType = type;
    }

    public void setAB(int flag)
    {
        // Any value other than FLAG_A is stored as FLAG_B, so the field only ever holds one of the
        // two flags through this path.
        m_abFlag = (flag == CNGSConst.CP_PROFILE_COLLECTION_FLAG_A ?
            CNGSConst.CP_PROFILE_COLLECTION_FLAG_A : 
            CNGSConst.CP_PROFILE_COLLECTION_FLAG_B);
    }

    public int getAB()
    {
        return m_abFlag;
    }

    public void switchAB()
    {
        // Flips A to B and B to A.
        setAB(getAB() == CNGSConst.CP_PROFILE_COLLECTION_FLAG_A ? 
            CNGSConst.CP_PROFILE_COLLECTION_FLAG_B : 
            CNGSConst.CP_PROFILE_COLLECTION_FLAG_A);
    }
    
    public override string getCollectionName()
    {
        CSaveRestoreInterface file = getFile();
        if (file != null)
        {
            // A file named "SAVE" would give "SAVEDD".
            return file.getCollectionName() + "DD";
        }
        else
        {
            return "DATADESCRIPTOR";
        }
    }
    
    public override void resetData()
    {
        m_abFlag = CNGSConst.CP_PROFILE_COLLECTION_FLAG_A;
    }
    
    public override void getData(ArrayList attributes)
    {
        string key = getTokenNameFor(ABFLAG);
        CNGSAttribute attrAB = new CNGSAttribute(key, m_abFlag, m_collectionType);
        attributes.Add(attrAB);
    }

    // Assumes that resetData() has been called before. Does not do any validation.
    public override void setData(Hashtable attributes)
    {
        resetData();

        string key = getTokenNameFor(ABFLAG);
        if (attributes.ContainsKey(key))
        {
            // The value is taken as read, without going through setAB, so it is not limited to A
            // or B.
            m_abFlag = ((CNGSAttribute)attributes[key]).getVal_int32();
        }
        else
        {
            dataNotFound();
        }
    }

    public override bool compareData(CSaveRestoreInterface srcData)
    {
        // The cast throws if srcData is not a CProfileDataDescriptor.
        return m_abFlag == ((CProfileDataDescriptor)srcData).m_abFlag;
    }

	// Copies data from srcData into this data set. Assumes srcData is of the right type.
	public override bool copyData(CSaveRestoreInterface srcData)
    {
        m_abFlag = ((CProfileDataDescriptor)srcData).m_abFlag;
        return true;
    }
}
