/*
 * Login step that checks server version compatibility, then advances the flow.
 */
using UnityEngine;

public class CNGSLoginStep_CheckVersion : CNGSLoginStep
{
	public CNGSLoginStep_CheckVersion()
	{
	}

	public override void Excute()
	{
		CNGS.LocalUser.CheckServerVersionCompatibility();
	}

	public override void OnEvent(CNGSLoginFlow.EventID evt)
	{
		// Other events, VersionInvalid included, leave the flow here.
		if (evt == CNGSLoginFlow.EventID.VersionSuccess)
		{
			CNGSLoginFlow.NextStep();
		}
	}
	
}
