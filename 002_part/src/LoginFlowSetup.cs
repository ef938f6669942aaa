/*
 * Builds and starts the login sequence. GServeStart resets CNGSLoginFlow, queues step objects
 * chosen by LoginType, starts the flow and sets gameState to Loading. Each step either calls
 * NextStep to advance, calls ExcuteStep to rerun the current step, or opens a SimpleDialogBox
 * whose DialogHandler callback decides what happens next. CNGSLoginFlow.SnType is the shared
 * state: steps set it before a dialog so handlers and later login events know which network is
 * involved. GameForceReload resets offers and runs the GameStart sequence again.
 */
using UnityEngine;
using System.Collections;
public class LoginFlowSetup 
{
	public enum LoginType
	{
		GameStart,
		OfflineMode,
        GameCenterAppLogin,
		PrimaryUserChangeReload
	};

    public enum GameState
    {
        Loading, 
        InGame
    }
    
    /// <summary>
    /// Set to Loading at the end of every GServeStart call, after the flow has been started.
    /// </summary>
    public static GameState gameState;

    public static bool OpenGameCenterAppFlag = false;

    public static void GServeStart(LoginType type)
	{
        // Read once, before any queuing, so the GameStart branch can decide whether to add the two
        // Game Center steps.
        bool isGCAppAvailable = CNGSPlatform.isGameCenterAvailable();
      
		// Reset comes before any Queue call, so each run starts from the flow's reset state
		// instead of adding to a sequence built earlier.
		CNGSLoginFlow.Reset();
		if(type == LoginType.GameStart)
		{
			// GameStart order: reachability check, version check, Facebook login and friends, then
			// Game Center login and friends when available, then profile data, then offers.
			CNGSLoginFlow.Queue(new DeviceOnlineCheckStep());
			CNGSLoginFlow.Queue(new VersionCheckStep());
			CNGSLoginFlow.Queue(new SocialNetworkLoginStep((int)CNGSConst.SocialNetworkType.FACEBOOK));
			CNGSLoginFlow.Queue(new LoadFriendsListStep((int)CNGSConst.SocialNetworkType.FACEBOOK));
            if (isGCAppAvailable)
            {
                CNGSLoginFlow.Queue(new SocialNetworkLoginStep((int)CNGSConst.SocialNetworkType.GAMECENTER_APP));
                CNGSLoginFlow.Queue(new LoadFriendsListStep((int)CNGSConst.SocialNetworkType.GAMECENTER_APP));
            }
			CNGSLoginFlow.Queue(new LoadGameDataStep());
            CNGSLoginFlow.Queue(new InitIncentiveOffersStep());
		}
		else if(type == LoginType.OfflineMode)
		{
			// Offline mode queues only the profile load, with no reachability, version, social or
			// offer steps.
			CNGSLoginFlow.Queue(new LoadGameDataStep());
        }
        else if (type == LoginType.GameCenterAppLogin)
        {
            // Game Center goes first here, and the Facebook pair is added only when Facebook is
            // not already authenticated.
            CNGSLoginFlow.Queue(new SocialNetworkLoginStep((int)CNGSConst.SocialNetworkType.GAMECENTER_APP));
            CNGSLoginFlow.Queue(new LoadFriendsListStep((int)CNGSConst.SocialNetworkType.GAMECENTER_APP));
            if (!CNGS.LocalUser.IsAuthenticated((int)CNGSConst.SocialNetworkType.FACEBOOK))
            {
                CNGSLoginFlow.Queue(new SocialNetworkLoginStep((int)CNGSConst.SocialNetworkType.FACEBOOK));
                CNGSLoginFlow.Queue(new LoadFriendsListStep((int)CNGSConst.SocialNetworkType.FACEBOOK));
            }
            CNGSLoginFlow.Queue(new LoadGameDataStep());
            CNGSLoginFlow.Queue(new InitIncentiveOffersStep());
        }
		else if(type == LoginType.PrimaryUserChangeReload)
		{
			// The login step is built from CNGSLoginFlow.SnType, the network stored by the last
			// step that set it. GameForceReloadStep then calls GameForceReload, so this path ends
			// in a fresh GameStart run.
			CNGSLoginFlow.Queue(new CNGSLoginStep_SocialNetwork(CNGSLoginFlow.SnType));
			CNGSLoginFlow.Queue(new GameForceReloadStep());
		}
		
		// Start runs only after the whole queue is built.
		CNGSLoginFlow.Start();
        gameState = GameState.Loading;
	}
	
	public static void GameForceReload()
	{
		// Offers are reset before the new GameStart run, whose final step checks
		// CNGSOfferManager.IsInitialized before initializing offers.
		CNGSLoginFlow.Reset();
        CNGSOfferManager.ResetOffers();
        LoginFlowSetup.GServeStart(LoginType.GameStart);
	} 

}
/*
   Start Step objects for LoginFlow 
   Start Step class Must extend CNGSLoginStep
   Register Event listener of CNGSLoginFlow.OnEvent by calling CNGSLoginFlow.Queue();
*/

public class DeviceOnlineCheckStep : CNGSLoginStep
{
    /// <summary>
    /// When the network is unreachable the step does not advance. The dialog's handler either
    /// switches to OfflineMode or reruns this step through ExcuteStep.
    /// </summary>
    public override void Excute()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            new SimpleDialogBox("Offline Mode", "Your network is unreachable.", "Play Offline", "Retry",DialogHandler.OnConnectionErrorDialog);
        }
        else
        {
            CNGSLoginFlow.NextStep();
        }
    }
}

public class VersionCheckStep : CNGSLoginStep_CheckVersion
{
	/// <summary>
	/// An invalid version shows the update dialog and resets the flow, so no later step runs. A
	/// timeout reruns the step without a dialog, and any other unmatched event shows the connection
	/// error dialog.
	/// </summary>
	public override void OnEvent(CNGSLoginFlow.EventID evt)
	{
		if(evt == CNGSLoginFlow.EventID.VERSION_INVALID_EVENT)
		{
			new SimpleDialogBox("New update is available!", "The game you currently have installed is not up to date!", 
				                "OK", null,
				                DialogHandler.OnNewVersionDialog);
            CNGSLoginFlow.Reset();
		}
		else if(evt == CNGSLoginFlow.EventID.VERSION_VALID_EVENT)
		{
			CNGSLoginFlow.NextStep();
		}
		else if(evt == CNGSLoginFlow.EventID.TIMEOUT_EVENT)
		{
			CNGSLoginFlow.ExcuteStep();
		}
		else
		{
			new SimpleDialogBox("Network Connection Error!", "Unable to connect to the game server.", "Play Offline", "Retry", DialogHandler.OnConnectionErrorDialog);
		}
	}
}

public class SocialNetworkLoginStep : CNGSLoginStep_SocialNetwork
{
    public SocialNetworkLoginStep(int snType)
        : base(snType)
    {
    }

	/// <summary>
	/// Facebook with an empty stored ID prompts first. "Login" reruns the step through ExcuteStep.
	/// "Later" sends LOGIN_EVENT, and because SnType was just set to this network, OnEvent advances
	/// without logging in. Other networks, or a known Facebook ID, go straight to Excute.
	/// </summary>
	public override void Prepare()
	{
		if(m_snType == (int)CNGSConst.SocialNetworkType.FACEBOOK && 
		   CNGS.LocalUser.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.FACEBOOK).Length == 0)
		{
			CNGSLoginFlow.SnType = m_snType;
			new SimpleDialogBox("Login to Facebook", "Populate your friends list and play with your friends.", 
				                "Login", "Later", DialogHandler.OnLoginDialog);
		}
		else
		{
			Excute();
		}	
	}


	public override void OnEvent(CNGSLoginFlow.EventID evt)
	{
		if(evt == CNGSLoginFlow.EventID.TIMEOUT_EVENT || evt == CNGSLoginFlow.EventID.RESPONSE_ERROR_EVENT)
		{
			new SimpleDialogBox("Network Connection Error!", "Unable to connect to the game server.", "Play Offline", "Retry", DialogHandler.OnConnectionErrorDialog);
		}
        else if (evt == CNGSLoginFlow.EventID.ACCOUNT_CONFLICT_EVENT)
        {
            // Storing the network lets OnAccountConflictDialog log this step's network back in
            // after signing out the account the player picked.
            CNGSLoginFlow.SnType = m_snType;
            new SimpleDialogBox("Account Conflict!", "Please sign out of one of the accounts below to continue.", "Facebook", "GameCenter", DialogHandler.OnAccountConflictDialog);
        }
		else if(evt == CNGSLoginFlow.EventID.CANCEL_EVENT)
		{
			// Facebook is logged out before the retry dialog, so Retry starts that login over.
			// Game Center shows the same choice without a logout.
			if(m_snType == (int)CNGSConst.SocialNetworkType.FACEBOOK)
			{
			    CNGS.LocalUser.Logout(m_snType);
				new SimpleDialogBox("Facebook Connection Error", "Login to Facebook failed. Try again?", "Play Offline", "Retry", DialogHandler.OnConnectionErrorDialog);
			}
            else
            {
				new SimpleDialogBox("GameCenter Connection Error", "Login to GameCenter failed. Try again?", "Play Offline", "Retry", DialogHandler.OnConnectionErrorDialog);
            }
		}
		else if(evt == CNGSLoginFlow.EventID.LOGIN_EVENT || evt == CNGSLoginFlow.EventID.LOGOUT_EVENT)
		{
			// Advances only when SnType matches this step's network, so a login or logout event
			// for another network leaves the flow where it is.
			if(CNGSLoginFlow.SnType == m_snType)
			{
				CNGSLoginFlow.NextStep();
			}
		}					
	}
	
	public override string ToString()
	{
		// Uses the enum member name, for example FACEBOOK_LoginStep.
		return (CNGSConst.SocialNetworkType)m_snType + "_LoginStep";
	}
}

public class LoadFriendsListStep : CNGSLoginStep_LoadFriendsList
{
	public LoadFriendsListStep(int snType)
		: base(snType)
	{
	}
	
	/// <summary>
	/// Advances on FRIENDS_LIST_UPDATED_EVENT. Timeouts and response errors show the retry dialog,
	/// and any other event is ignored.
	/// </summary>
	public override void OnEvent(CNGSLoginFlow.EventID evt)
	{
		if(evt == CNGSLoginFlow.EventID.TIMEOUT_EVENT || evt == CNGSLoginFlow.EventID.RESPONSE_ERROR_EVENT)
		{
			new SimpleDialogBox("Network Connection Error!", "Unable to connect to the game server.", "Play Offline", "Retry", DialogHandler.OnConnectionErrorDialog);
		}
		else if(evt == CNGSLoginFlow.EventID.FRIENDS_LIST_UPDATED_EVENT)
		{
			CNGSLoginFlow.NextStep();
		}	
	}
	
	public override string ToString()
	{
		return (CNGSConst.SocialNetworkType)m_snType + "_FriendListLoadStep";
	}
	
}

public class LoadGameDataStep : CNGSLoginStep
{
	public override void Excute()
	{
		// Gathers every registered collection and asks ProfileManager to load them. A false result
		// advances at once. A true result waits for PROFILE_LOAD_COMPLETED_EVENT, which
		// OnDataConflictDialog also sends after the player chooses local or server data.
		ArrayList registeredCollections = new ArrayList();
		CNGS.ProfileManager.GetAllRegisteredCollections(registeredCollections);
		bool dataConfictOrTimeout = CNGS.ProfileManager.Load(registeredCollections);
		if(!dataConfictOrTimeout)
		{
			CNGSLoginFlow.NextStep();
		}
	}
	
	public override void OnEvent(CNGSLoginFlow.EventID evt)
	{
		if(evt == CNGSLoginFlow.EventID.PROFILE_LOAD_COMPLETED_EVENT)
		{
			CNGSLoginFlow.NextStep();
		}
		else if(evt == CNGSLoginFlow.EventID.TIMEOUT_EVENT || evt == CNGSLoginFlow.EventID.RESPONSE_ERROR_EVENT)
		{
			new SimpleDialogBox("Network Connection Error!", "Unable to connect to the game server.", "Play Offline", "Retry", DialogHandler.OnConnectionErrorDialog);
		}	
	}
}

public class InitIncentiveOffersStep : CNGSLoginStep
{
	/// <summary>
	/// If offers are already initialized the step advances at once. Otherwise it starts
	/// initialization and waits for OnEvent.
	/// </summary>
	public override void Excute()
	{
        // 2nd initialize
        if (CNGSOfferManager.IsInitialized())
        {
            CNGSLoginFlow.NextStep();
        }
        else
        {
            CNGSOfferManager.InitializeZenmetorOffers();
        }
	}

	public override void OnEvent(CNGSLoginFlow.EventID evt)
	{
		// Any event advances, whatever its type, so a failed offer setup does not stop the flow.
		CNGSLoginFlow.NextStep();
	}
}

public class GameForceReloadStep : CNGSLoginStep
{
	public override void Excute()
	{
		// Restarts the whole GameStart sequence from inside the running flow.
		LoginFlowSetup.GameForceReload();
	}
}

// DialogCallbackHandler
public class DialogHandler
{
    /// <summary>
    /// Button 1 is the first button of the dialog. Any other value is treated as the second button.
    /// </summary>
    public static void OnConnectionErrorDialog(int button)
    {
        if (button == 1) // Play offline
        {
            LoginFlowSetup.GServeStart(LoginFlowSetup.LoginType.OfflineMode);
        }
        else            // Retry
        {
            CNGSLoginFlow.ExcuteStep();
        }
    }

    public static void OnLoginDialog(int button)
    {
        if (button == 1)  // Login
        {
            CNGSLoginFlow.ExcuteStep();
        }
        else            // Later
        {
            // "Later" feeds LOGIN_EVENT into the flow, so the waiting social step advances as if
            // login had finished.
            CNGSLoginFlow.OnEvent(CNGSLoginFlow.EventID.LOGIN_EVENT);
        }
    }

    public static void OnDeviceChangedDialog(int button)
    {
        LoginFlowSetup.GameForceReload();
    }

    public static void OnAccountConflictDialog(int button)
    {
        // In both branches the chosen account is signed out, then the network saved in SnType is
        // logged in again.
        if (button == 1)  // FACEBOOK
        {
            CNGS.LocalUser.Logout((int)CNGSConst.SocialNetworkType.FACEBOOK);
            CNGS.LocalUser.Login(CNGSLoginFlow.SnType);
        }
        else            // GAMECENTER
        {
            CNGS.LocalUser.Logout((int)CNGSConst.SocialNetworkType.GAMECENTER_APP);
            CNGS.LocalUser.Login(CNGSLoginFlow.SnType);
        }
    }

    public static void OnAccountChangedDialog(int button)
    {
        // Runs the PrimaryUserChangeReload sequence, which ends by reloading the game.
        LoginFlowSetup.GServeStart(LoginFlowSetup.LoginType.PrimaryUserChangeReload);
    }

    public static void OnNewVersionDialog(int button)
    {
        // Opens the publisher page through Unity's Application.OpenURL. The flow was already reset
        // by VersionCheckStep.
        Application.OpenURL("http://www.publisher.example");
    }

    public static void OnDataConflictDialog(int button)
    {
        // Both branches rebuild the full collection list before applying the player's choice to
        // all collections.
        if (button == 1)  // Load from Local
        {
            ArrayList collections = new ArrayList();
            CNGS.ProfileManager.GetAllRegisteredCollections(collections);
            CNGS.ProfileManager.UseDataFromLocal(collections);
        }
        else            // Load from Server
        {
            ArrayList collections = new ArrayList();
            CNGS.ProfileManager.GetAllRegisteredCollections(collections);
            CNGS.ProfileManager.UseDataFromServer(collections);
        }
        // Sent after either choice, so LoadGameDataStep advances.
        CNGSLoginFlow.OnEvent(CNGSLoginFlow.EventID.PROFILE_LOAD_COMPLETED_EVENT);
    }
}
