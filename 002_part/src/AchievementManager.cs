/// <summary>
/// Keeps the result of the last achievement report to the service (set by GServeCustomNotificationHandler).
/// </summary>
public class AchievementManager
{
	public enum ReportState
	{
		Success,
		Fail
	}

	private static AchievementManager _instance;

	public static AchievementManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new AchievementManager();
			return _instance;
		}
	}

	public ReportState AchievementReportState;
}
