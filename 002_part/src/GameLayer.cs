/*
 * Draws the demo's whole screen each frame from Display, choosing between the login view and the
 * in-game view by LoginFlowSetup.gameState. The constructor registers three copies each of the
 * attribute data and the file data with the profile manager: the memory copy the player edits,
 * plus a server copy and a local copy that the in-game view prints side by side. Level, score and
 * file text are edited as strings. updateGameDataUI(true) moves them into the memory objects when
 * Save Data is pressed, and updateGameDataUI(false) pulls them back once when login finishes.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections;

public class GameLayer : SimpleGuiLayer
{
	/// <summary>
	/// Edit buffers for level, score and file text; they hold what the player typed until Save Data
	/// converts them, so text that fails to parse never reaches the data objects.
	/// </summary>
	private string tempLevel = string.Empty;
	private string tempScore = string.Empty;
	private string tempFileData = string.Empty;
	
	private TESTAttributeData gameData;
	private TESTAttributeData gameDataLocal;
	private TESTAttributeData gameDataServer;
	
	private TESTFileData fileData;
	private TESTFileData fileDataLocal;
	private TESTFileData fileDataServer;
	
	public GameLayer()
	{
		gameData = new TESTAttributeData();
		gameDataLocal = new TESTAttributeData();
		gameDataServer = new TESTAttributeData();
		
		fileData = new TESTFileData();
		fileDataLocal = new TESTFileData();
		fileDataServer = new TESTFileData();
			
		// Argument order is memory copy, server copy, then local copy; the file data below is
		// registered in the same order.
		CNGS.ProfileManager.RegisterSaveRestoreInterface(gameData, gameDataServer, gameDataLocal);
		CNGS.ProfileManager.RegisterSaveRestoreInterface(fileData, fileDataServer, fileDataLocal);
	}
	
	/**
	 * Overrids this to implement you own UI code (get called by ever game frame)
	 */
	public override void Display()
	{
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		
		if ( LoginFlowSetup.gameState == LoginFlowSetup.GameState.Loading )
		{
			// The loading view checks the login flow every frame and shows one of three cases:
			// running, finished or idle.
			if ( CNGSLoginFlow.IsRunning() )
			{
				GUI.Label( new Rect(0, 100, Screen.width, Screen.height), "Login Step: " + CNGSLoginFlow.GetCurrentStep() );
				GUI.Label( new Rect(0, Screen.height >> 1, Screen.width, 40), "Login Flow Running ..." );
			}
			else if ( CNGSLoginFlow.IsFinished() )
			{
				// On the first frame the flow is seen as finished, the state switches to InGame
				// and the edit buffers are filled from the loaded profile; the state switch keeps
				// this branch from running again on later frames.
				GUI.Label( new Rect(0, 100, Screen.width, Screen.height), "Login Flow Finished." );
				
				// change status.	login done.	
				LoginFlowSetup.gameState = LoginFlowSetup.GameState.InGame;
				
				// update UI token
				updateGameDataUI( false );				
			}
			else
			{
				GUI.Label( new Rect(0, 100, Screen.width, Screen.height), "Login Flow Idle..." );

				// The Start button is drawn only while the flow is idle; on a 1024x768 screen it
				// spans x 412 to 612 and y 334 to 434, centred.
				if ( GUI.Button( new Rect((Screen.width >> 1) - 100, (Screen.height >> 1) - 50, 200, 100), "Start" ) )
				{
					LoginFlowSetup.GServeStart( LoginFlowSetup.LoginType.GameStart );
				}
			}				
		}
		else // InGame
		{
			// draw data save token separator
			GUI.skin.box.normal.textColor = Color.magenta;
			GUI.skin.label.normal.textColor = Color.magenta;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			
			// Left edge of a 300-pixel form (100 for labels, 200 for fields), centred: with
			// Screen.width 1024 it is (1024-300)>>1 = 362, and the fields start at 462.
			int width = (Screen.width - 300) >> 1;
			GUI.Label( new Rect( width + 100, 90, Screen.width, 40), "Game Data [ProfileMananger]" );
			
			GUI.skin.label.normal.textColor = Color.white;
			GUI.Label( new Rect(width, 120, Screen.width, 30), "File Data:" );
			tempFileData = GUI.TextArea( new Rect (width + 100, 120, 200, 90), tempFileData );
			
			GUI.Label( new Rect(width, 220, Screen.width, 30), "Name:" );
			// Name is bound straight to the memory object, unlike level and score, so it changes
			// as the player types; 50 is the maximum length.
			gameData.m_name = GUI.TextField( new Rect (width + 100, 220, 200, 30), gameData.m_name, 50 );
				
			GUI.Label( new Rect(width, 260, Screen.width, 30), "Level:" );
			tempLevel = GUI.TextField( new Rect (width + 100, 260, 200, 30), tempLevel, 50 );

			GUI.Label( new Rect(width, 300, Screen.width, 30), "Score:" );
			tempScore = GUI.TextField( new Rect (width + 100, 300, 200, 30), tempScore, 50 );
			
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			// These three lines show the memory, local and server copies, so you can see whether
			// each one has been filled.
			GUI.Label( new Rect(0, 330, Screen.width, 30), "[Memory Data] name:" + gameData.m_name + ",level:" + gameData.m_level + ",score:" + gameData.m_score + ", status:" + (gameData.getDataSaveStatus()) );
			GUI.Label( new Rect(0, 350, Screen.width, 30), "[Local Temp] name:" + gameDataLocal.m_name + ",level:" + gameDataLocal.m_level + ",score:" + gameDataLocal.m_score + ", status:" + (gameDataLocal.getDataSaveStatus()) );
			GUI.Label( new Rect(0, 370, Screen.width, 30), "[Server Temp] name:" + gameDataServer.m_name + ",level:" + gameDataServer.m_level + ",score:" + gameDataServer.m_score + ", status:" + (gameDataServer.getDataSaveStatus()) );
			GUI.Label( new Rect(0, 390, Screen.width, 30), "[File Data]: " + (char)(((CProfileDataDescriptor)fileData.getDescriptor( )).getAB()) + " ,status:" + fileData.getDataSaveStatus() + ", localTemp:"+ fileDataLocal.getDataSaveStatus() + ", ServerTemp:"+ fileDataServer.getDataSaveStatus());
			
			if ( GUI.Button( new Rect( width + 100, 420, 150, 40),  "Save Data" )  )
			{
				// UI text is copied into the memory objects before saving, so Save writes what is
				// on screen.
				updateGameDataUI( true );					

				// or you can call save() api directly to persist current game data
				new SimpleDialogBox( "Saving Game Data", "Please waiting ... ...", null, null, null );
				
				var handle = new ArrayList();
				CNGS.ProfileManager.GetAllRegisteredCollections( handle );
				// Saves every registered collection at once. The waiting dialog is closed here
				// only when Save returns false; otherwise the HandleProfileSaved callback closes
				// it.
				bool ret = CNGS.ProfileManager.Save( handle, true );
				if ( ret == false )
				{
					SimpleGuiLayer.DestroyDialogs();
				}
			}
			
			// draw Function Menu
			width = Screen.width - 200;
			GUI.Box( new Rect( width, 50, 190, 350), "Function Menu" );
			
			width += 20;
			if ( GUI.Button( new Rect( width, 100, 150, 40), "Friends View" ) )
			{
				TESTFriendView.Open( );
			}

			if ( GUI.Button( new Rect( width, 160, 150, 40), "Invite Friends" ) )
			{
				TESTFriendInvite.Open( );
			}
			
			if ( GUI.Button( new Rect( width, 220, 150, 40), "Force Restart" ) )
			{
				LoginFlowSetup.GameForceReload();
			}
			
			if ( GUI.Button( new Rect( width, 280, 150, 40), "About" ) )
			{
				new SimpleDialogBox( "About ...", "GServe Plugin Verson: " + CNGS.GetPluginLibraryVersoin() 
					+ "\n\nGame Client Version: " + CNGS.GetClientVerson() + "\nGame ID: " + CNGS.GetGameID()
					+ "\n\nGServe Server: " + CNGS.GetServerURL() + "\nGOffser Server: " + CNGS.GetGOfferURL() , "OK", null, null );
			}

			if ( GUI.Button( new Rect( width, 340, 150, 40), "Quit Game" ) )
			{
				Application.Quit();
			}
			
			// The Game Center panel appears only when the platform reports Game Center as
			// available; the interface is fetched again every frame.
			if ( CNGSPlatform.isGameCenterAvailable() ){
				CNGSSocialInterface gameCenter = CNGSPlatform.getSocialInterface(CNGSConst.SocialNetworkType.GAME_CENTER);
				GUI.Box( new Rect( 10, 250, 160, 200), "GC Function" );
				
				if ( GUI.Button( new Rect( 15, 280, 150, 40), "Achievements" ) )
				{
					gameCenter.ShowAchievement();
				}
			
				if ( GUI.Button( new Rect( 15, 330, 150, 40), "Leaderboard" ) )
				{
					gameCenter.ShowLeaderboard();
				}	

				if ( GUI.Button( new Rect( 15, 380, 150, 40), "FriendRequest" ) )
				{
					gameCenter.ShowFriendRequestScreen();
				}	

			}
			
		}
		
		// The status block from here down is drawn in both states, under either view.
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.Label( new Rect( 20, 70, Screen.width, 30 ), "Network State: " + CNGS.GetNetworkConnectionState());
		
		GUI.Label( new Rect( 20, 50, Screen.width, 30 ), "Network Time: " + CNGS.LocalUser.GetSession().GetNetworkCurrentTime() );
		GUI.Label( new Rect( 20, 35, Screen.width, 30 ), "UTC Time: " + DateTime.UtcNow );
		GUI.Label( new Rect( 20, 20, Screen.width, 30 ), "Local Time: " + DateTime.Now );
		
		GUI.Label( new Rect( 20, 100, Screen.width, 30 ), "GServe: " + CNGS.LocalUser.GetClientID() );
		// If no texture comes back for the nickname, the name is drawn as plain text instead.
		Texture2D nameTexture = TESTFriendView.GetFontTexture( CNGS.LocalUser.GetNickName() );
		if( nameTexture == null ){
			GUI.Label( new Rect( 120, 100, Screen.width, 30 ), CNGS.LocalUser.GetNickName() );
		}else{
			GUI.Label( new Rect( 120, 100, Screen.width, 30 ), nameTexture );
		}
		GUI.Label( new Rect( 20, 120, Screen.width, 30 ), "GameCenter: " + CNGS.LocalUser.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.GAME_CENTER) );
		GUI.Label( new Rect( 20, 140, Screen.width, 30 ), "Facebook: " + CNGS.LocalUser.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.FACEBOOK) );
		TESTFriendView.DisplayFBPicture( CNGS.LocalUser.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.FACEBOOK), 30, 160 );
	
	} // end of Display

	/// <summary>
	/// Moves values between the edit buffers and the data objects: true copies UI to memory, false
	/// copies memory to UI.
	/// </summary>
	private void updateGameDataUI( bool toMemory )
	{
		// update game data object with UI change
		if ( toMemory )
		{
			try
			{
				// Any parse failure resets both the value and the buffer to 0. Empty or
				// non-numeric text throws, and so does overflow: "40000" is beyond Int16's 32767.
				gameData.m_level = Convert.ToInt16( tempLevel );
			}
			catch ( Exception )
			{
				gameData.m_level = 0;
				tempLevel = "0";
			}
			
			try
			{
				// Same rule for score, with the wider Int32 range.
				gameData.m_score = Convert.ToInt32( tempScore );
			}
			catch ( Exception )
			{
				gameData.m_score = 0;
				tempScore = "0";
			}
				
			// ASCII encoding turns characters outside 0 to 127 into '?', so such text does not
			// survive a save and reload.
			fileData.m_data = Encoding.ASCII.GetBytes( tempFileData );
		}
		// update UI token before game start
		else
		{
			tempLevel = string.Empty + gameData.m_level;
			tempScore = string.Empty + gameData.m_score;
			
			// A null file payload shows as an empty field rather than reaching GetString.
			if ( fileData.m_data == null )
			{
				tempFileData = string.Empty;
			}
			else
			{
				tempFileData = Encoding.ASCII.GetString( fileData.m_data );
			}
		}
	
	} // end of UpdateUI
		
} // end of sub-class GameLayer
