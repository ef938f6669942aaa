using UnityEngine;
using System.Collections;

/// <summary>
/// The game's start-up run with the service, started once by GServeManager: internet check, version
/// check, Facebook login (the handler then loads the friend list; an invalid version has shown the
/// update popup by then, and the run ends), the invite offers and their incentives, the profile
/// (LOCALUSERDATA) loaded and saved with the player's level and XP, and the player's circus
/// synchronized with the online one. The result goes to GameManager.SynchResult (null until the run
/// ends).
/// </summary>
public class GServeBootstrapFlow
{
	public class SynchResult
	{
		public static readonly SynchResult NoInternet = new SynchResult("NoInternet");
		public static readonly SynchResult LoginFailed = new SynchResult("LoginFailed");
		public static readonly SynchResult UpdateAvailable = new SynchResult("UpdateAvailable");
		public static readonly SynchResult Synchronized = new SynchResult("Synchronized");

		private string _name;

		private SynchResult(string name)
		{
			_name = name;
		}

		public override string ToString()
		{
			return _name;
		}
	}

	public IEnumerator Run()
	{
		GServeManager manager = GServeManager.Instance;

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Finish(SynchResult.NoInternet);
			yield break;
		}

		manager.LocalUser.CheckServerVersionCompatibility();

		manager.FacebookLoginState = GServeManager.LoginState.Idle;
		manager.LocalUser.Login((int)CNGSConst.SocialNetworkType.FACEBOOK);
		while (manager.FacebookLoginState == GServeManager.LoginState.Idle)
			yield return null;

		if (manager.FacebookLoginState != GServeManager.LoginState.Logged)
		{
			Finish(SynchResult.LoginFailed);
			yield break;
		}

		if (manager.HasUpdateAvailable)
		{
			Finish(SynchResult.UpdateAvailable);
			yield break;
		}

		manager.IncentiveOfferCheckState = false;
		CNGSOfferManager.InitializeZenmetorOffers();
		while (!manager.IncentiveOfferCheckState)
			yield return null;
		CNGSOfferManager.GetIncentive();

		ArrayList collections = new ArrayList();
		CNGS.ProfileManager.GetAllRegisteredCollections(collections);
		// The profile manager holds the content manager's lock until the load has been handled.
		if (CNGS.ProfileManager.Load(collections))
		{
			while (CNGSContentManager.GetContentManagerStatus() == CNGSContentManager.ContentManagerStatus.CMS_LOCK)
				yield return null;
		}
		manager.SaveLocalUserData();

		yield return manager.StartCoroutine(manager.SynchronizeLocalData());

		Finish(SynchResult.Synchronized);
	}

	private void Finish(SynchResult result)
	{
		Debug.Log("GServeBootstrapFlow::Finish - " + result);
		GameManager.Instance.SynchResult = result;
	}
}
