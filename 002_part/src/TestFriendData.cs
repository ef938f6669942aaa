/*
 * Gives a friend one attribute-backed and one file-backed data object, registering each with the
 * base in that order.
 */
using UnityEngine;

public class TestFriendData : CProfileFriendInterface
{
	public TESTAttributeData m_publicData;
    public TESTFileData m_privateData;

	public TestFriendData(CNGSRemoteUser friend) : base(friend)
	{
        m_publicData = new TESTAttributeData();
        m_privateData = new TESTFileData();

		RegisterFriendDataInterface(m_publicData);
		RegisterFriendDataInterface(m_privateData);
	}
}
