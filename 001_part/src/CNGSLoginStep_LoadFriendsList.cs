/*
 * Login step that loads the friend list for one network, skipped when that network is not
 * authenticated.
 */
using UnityEngine;

public class CNGSLoginStep_LoadFriendsList : CNGSLoginStep
{
	protected int m_snType;
	
	public CNGSLoginStep_LoadFriendsList(int snType)
	{
		m_snType = snType;
	}
	
	public override void Excute()
	{
		if (CNGS.LocalUser.IsAuthenticated(m_snType))
		{
			CNGS.LocalUser.LoadFriendListFromServer(m_snType);
		}
		else
		{
			// Unauthenticated: nothing to load, so advance straight away.
			CNGSLoginFlow.NextStep();
		}
	}

	public override void OnEvent(CNGSLoginFlow.EventID evt)
	{
		if (evt == CNGSLoginFlow.EventID.Success)
		{
			CNGSLoginFlow.NextStep();
		}
	}
}
