/*
 * Login step that logs the local user into one network unless already authenticated.
 */
using UnityEngine;

public class CNGSLoginStep_SocialNetwork : CNGSLoginStep
{
	protected int m_snType;

	public CNGSLoginStep_SocialNetwork(int snType)
	{
		m_snType = snType;
	}
	
	public int GetSnType()
	{
		return m_snType;
	}
	
	public override void Excute()
	{
		if (CNGS.LocalUser.IsAuthenticated(m_snType))
		{
			CNGSLoginFlow.NextStep();
		}
		else
		{
			CNGS.LocalUser.Login(m_snType);
		}
	}

	public override void OnEvent(CNGSLoginFlow.EventID evt)
	{
		// Advances on any event, whatever its kind, when the flow's SnType matches this step's
		// network.
		if (CNGSLoginFlow.SnType == m_snType)
		{
			CNGSLoginFlow.NextStep();
		}
	}
}
