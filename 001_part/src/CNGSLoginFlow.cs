using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class CNGSLoginFlow
{
#if UNITY_IPHONE
	private const string m_ExternalFileName = "__Internal";
#else
	private const string m_ExternalFileName = "ngserv";
#endif

	public enum EventID
	{
		None,
		Success,
		Cancel,
		Fail,
		Paused,
		Resume,

		ForceStopped,
		
		VersionSuccess,
		VersionInvalid,
		
		SessionInvalid,
		ServeConnectionError,
		NetworkConnectionError,
		AccountConflict,

		PrimaryUserChanged,

		LOGOUT_EVENT,
		TIMEOUT_EVENT,
		RESPONSE_ERROR_EVENT,
		FRIENDS_LIST_UPDATED_EVENT,
		PROFILE_LOAD_COMPLETED_EVENT,

		PROFILE_LOADED = PROFILE_LOAD_COMPLETED_EVENT,
		LOGIN_EVENT = Success,
		CANCEL_EVENT = Cancel,
		VERSION_VALID_EVENT = VersionSuccess,
		VERSION_INVALID_EVENT = VersionInvalid,
		ACCOUNT_CONFLICT_EVENT = AccountConflict
	};
	
	[DllImport (m_ExternalFileName)]
	private static extern void CNGSLoginFlow_SetRunning(bool flag);
	
	private static bool m_running
	{
		set { CNGSLoginFlow_SetRunning(value); }
	}
	
	
	[DllImport (m_ExternalFileName)]
	private static extern int CNGSLoginFlow_GetSnType();
	
	[DllImport (m_ExternalFileName)]
	private static extern void CNGSLoginFlow_SetSnType(int snType);
	
	public static int SnType
	{
		get { return CNGSLoginFlow_GetSnType(); }
		set { CNGSLoginFlow_SetSnType(value); }
	}
		
	private static ArrayList	m_steps = new ArrayList();
	private static int		m_currentStep = -1;
	private static bool		m_finished;

	public static void Start()
	{
		Debug.Log("Login Flow - Started");
		
		if (m_steps.Count > 0)
		{	
			m_finished = false;
			m_running = true;
			
			PrepareStep(0);
		}
		else
		{
			m_finished = true;
			m_running = false;
		}
	}

	public static void Stop()
	{
		Debug.Log("Login Flow - Stop");
		
		OnEvent(EventID.ForceStopped);
		m_finished = true;
		m_running = false;
		m_currentStep = -1;
	}
	
	public static void Reset()
	{
		m_finished = false;
		m_running = false;
		m_currentStep = -1;
		m_steps.Clear();
	}

	public static void Queue(CNGSLoginStep step)
	{		
		m_steps.Add(step);
	}

	public static void PrepareStep()
	{
		PrepareStep(-1);
	}
	
	public static void PrepareStep(int step)
	{
		Debug.Log("Login Flow - PrepareStep " + step);
		
		if (step != -1)
		{
			m_currentStep = step;
		}
		
		if (IsRunning())
		{
			((CNGSLoginStep)m_steps[m_currentStep]).Prepare();
		}
	}

	public static void ExcuteStep()
	{
		ExcuteStep(-1);
	}

	public static void ExcuteStep(int step)
	{
		Debug.Log("Login Flow - ExecuteStep " + step);
		
		if (step != -1)
		{
			m_currentStep = step;
		}
		
		if (IsRunning())
		{
			((CNGSLoginStep)m_steps[m_currentStep]).Excute();
		}
	}

	public static void NextStep()
	{
		Debug.Log("Login Flow - NextStep");
		
		if (!IsRunning())
			return;
		
		m_currentStep++;

		if (m_currentStep != m_steps.Count)
		{
			PrepareStep(m_currentStep);
		}
		else
		{
			m_finished = true;
			m_running = false;

			Debug.Log("Login Flow - Finished");
		}
	}

	public static void OnEvent(EventID evt)
	{
		Debug.Log("Login Flow - Event: " + evt);
		
		if (IsRunning())
		{
			((CNGSLoginStep)m_steps[m_currentStep]).OnEvent(evt);
		}
	}

	public static CNGSLoginStep GetCurrentStep()
	{
		if (IsRunning())
			return (CNGSLoginStep)m_steps[m_currentStep];

		return null;
	}

	public static int GetCurrentStepIndex()
	{
		if (IsRunning())
			return m_currentStep;

		return -1;
	}

	public static int GetStepCount()
	{
		return m_steps.Count;
	}

	public static CNGSLoginStep GetStep(int index)
	{
		if (index > -1 && index < m_steps.Count)
			return ((CNGSLoginStep)m_steps[index]);
		
		return null;
	}

	public static bool IsFinished()
	{
		return m_finished;
	}
	
	public static bool IsRunning()
	{
		return (m_currentStep > -1 && m_currentStep < m_steps.Count);
	}
	
}
