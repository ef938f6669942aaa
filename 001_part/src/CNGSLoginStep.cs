/// <summary>
/// Base login step: Prepare runs Excute at once; other hooks do nothing.
/// </summary>
public class CNGSLoginStep
{
	public CNGSLoginStep()
	{	
	}

	public virtual void Prepare()
	{
		Excute();
	}
	
	public virtual void Excute()
	{		
	}

	public virtual void OnEvent(CNGSLoginFlow.EventID evt)
	{
	}
}
