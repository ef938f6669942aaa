using UnityEngine;
using System.Collections;

/// <summary>
/// Friend Profile Interface
/// this interface class aims to provide profile interface for friends
/// so when you want to display each friend's profile and want to let
/// the user change other friend's profile, use this class, which is
/// linked with class CProfileFriendInterface in server SDK
/// </summary>
public abstract class CProfileFriendInterface
{
    // hashtable between collection ID and real data
    private Hashtable m_friendData;

    // CNGSRemoteUser object which is a native structure
    private CNGSRemoteUser m_friend;

    public CProfileFriendInterface(CNGSRemoteUser friend)
    {
        m_friend = friend;

        m_friendData = new Hashtable();
    }

    public CNGSRemoteUser GetFriend()
    {
        return m_friend;
    }

    public CSaveRestoreInterface GetData(int collectionType)
    {
        return (CSaveRestoreInterface)m_friendData[collectionType];
    }

    public ArrayList GetCollectionTypes()
    {
        ArrayList typeArrays = new ArrayList();
        foreach (DictionaryEntry entity in m_friendData)
        {
            typeArrays.Add(entity.Key);
        }

        return typeArrays;
    }

    protected void RegisterFriendDataInterface(CSaveRestoreInterface friendData)
    {
        // add all data to friend data hash table
        m_friendData[friendData.getCollectionType()] = friendData;

        // if this is a file-based data object, create a data descriptor
        // for each, we maintain a matching pair here
        if (friendData.getBackingStoreType() == CNGSConst.BackingStoreType.BST_FILE)
        {
            CProfileDataDescriptor ddObject = new CProfileDataDescriptor();
            int ddType = CSaveRestoreInterface.GetMatchedType(friendData.getCollectionType());
            ddObject.setCollectionType(ddType);
            m_friendData[ddType] = ddObject;
            ddObject.setFile(friendData);
            friendData.setDescriptor(ddObject);
        }
    }
}
