using UnityEngine;
using System.Collections;
using System.Text;
using CNGSDefines;

/// <summary>
/// TESTFriendView Page will be used to display the friends information which
/// included the data and active friends. We also use this page to demostrate profile API function.
/// </summary>
public class TESTFriendView : SimpleGuiLayer
{
	//Friends to display with Facebook pictures
	public static Hashtable friendPicHash = new Hashtable();
	//For rendering Chinese Font
	public static CSystemFont m_systemFont = new CSystemFont(12);
	// Chinese character mapping to texture
	public static Hashtable systemFontHash = new Hashtable();
	
	//List of friends from GServe
	private CNGSRemoteUserList friendList;
	//For scrolling list of suggested friends
	private Vector2 scrollPosition;
	
	public static bool loadingPublicData = false;
	
	// Last friend given gift to
	private CNGSRemoteUser giftFriend;

	private TESTFriendView()
	{
		friendList = CNGS.LocalUser.GetFriendList();
		
		//Inorder to use the CNGS profile API function, we need to link friend list from GServe with the ProfileManager
		//First register all the friends
		CNGS.ProfileManager.ClearFriendRegistry();
		for(int i=0; i<friendList.Size(); i++)
		{
			TestFriendData tfd = new TestFriendData(friendList.GetElementAt(i));
			CNGS.ProfileManager.RegisterFriendData(tfd);
		}

		//Load All the friends Level data from the cache first
		loadingPublicData = CNGS.ProfileManager.LoadAllFriendsData();

	}
	
	
	/// <summary>
	/// When a new friend view page is needed, 
	/// call this function
	/// </summary>
	public static new void Open()
	{
		SimpleGuiLayer topLayer = SimpleGuiLayer.GetTopLayer();
		if(topLayer is TESTFriendView)
		{
			return;
		}
		
		//Create a new TESTFriendView Object
		new TESTFriendView();
	}

	public override void Display()
	{
		GUI.skin.box.normal.textColor = Color.magenta;
		GUI.Box(new Rect(50, 50, Screen.width-100, Screen.height-100), "Friends List");

		// close button
		if(GUI.Button(new Rect(Screen.width-100, 50, 50, 50), "X"))
		{
			Destory();
		}

		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		
		//Display all the information about the friends.
		//Some friends may not have any information due to they never launch your application.
		//Welcome to invite them to play with you.
		if(loadingPublicData)
		{
			GUI.Label(new Rect(0, Screen.height>>1 , Screen.width , 40), "Loading Friends data ...");
		}
		else
		{
			GUI.skin.verticalScrollbar.fixedWidth = 30f;	
			GUI.skin.verticalScrollbarThumb.fixedWidth = 30f;

			int friendCount = friendList.Size();
			scrollPosition = GUI.BeginScrollView(new Rect(80, 100, Screen.width-160, Screen.height-200), scrollPosition, 
				 								 new Rect(0, 0, Screen.width-250, friendCount*50));
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			for(int i=0; i<friendCount; i++)
			{
				CNGSRemoteUser friend = friendList.GetElementAt(i);
				string fbUID = friend.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.FACEBOOK);
				
				if( (i*50 + 5 > scrollPosition.y) &&
					(i*50 - 5 < scrollPosition.y+Screen.height-200))
				{
					DisplayFBPicture(fbUID ,0 , i*50 - 5);
				}
				
				Texture2D t2d = TESTFriendView.GetFontTexture(friend.GetNickName());
				bool bPlayerInfoGet;
				if( t2d != null )
				{
					bPlayerInfoGet = GUI.Button(new Rect(50, i*50, 200, 40), t2d);
				}
				else
				{
					bPlayerInfoGet = GUI.Button(new Rect(50, i*50, 200, 40), friend.GetNickName());
				}
				if(bPlayerInfoGet)
				{
					//Load the data
					new SimpleDialogBox("Loading Friend's Content Data", "Please waiting ... ...", null, null, null);
					if( !CNGS.ProfileManager.LoadFriendData(friend, true) )
					{
						SimpleGuiLayer.DestroyDialogs();
					}
				}

				//User may not have player id if they don't visit you game, so check it is 0, then you can invite him to play game
				GUI.Label(new Rect(255, i*50 + 10, 60 , 40), "ID:" + friend.GetClientID());
				
				// show gift button
				if(GUI.Button(new Rect(305, i*50, 50, 40), "Gift"))
				{
					giftFriend = friend;

					new SimpleDialogBox("Send gift to "+friend.GetNickName(), "Gift: Send \"10 soft currency, 1 hard currency, and 1000 xp\" \n\n\nMessage: Send \"Hello World\" message", "Gift", "Message", OnSendGiftDialog);
				}
				
			
				TestFriendData tfd = (TestFriendData)CNGS.ProfileManager.GetFriendData(friend);
				if(tfd!= null)
				{
					//If friend's data is avaliable, display these data.
					GUI.Label(new Rect(360, i*50 + 10, Screen.width, 40), 
						      "string: "+tfd.m_publicData.m_name+
						      ", level: "+tfd.m_publicData.m_level+
						      ", score: "+tfd.m_publicData.m_score);
				}
			}
			GUI.EndScrollView();
		}
	}

	// Callback for when player is done selecting send gift menu item
	void OnSendGiftDialog(int button) {
		if(button==1) {
			// Gift button, send currency and xp
			giftFriend.SendGift
			(
				"Test Gift", 
				0, 
				0, 
				10, 
				1, 
				1000
			);
		}
		else {
			// Message button, send 1 day message
			giftFriend.SendMessage
			(
				"Hello",
				60*60*24,
				20
			);
		}
		new SimpleDialogBox("Sending Gift to "+giftFriend.GetNickName(), "Please waiting ... ...", null, null, null);
	}
	
	public static void LoadFriendsPicture(string uid) {
		if( uid==null || uid.Length==0 ) return;
		CNGSSocialInterface fb = CNGSPlatform.getSocialInterface(CNGSConst.SocialNetworkType.FACEBOOK);
		Texture2D fbPic = fb.GetFriendPicWithID(uid);
		if(fbPic!=null) {
			//Cache friend picture
			friendPicHash[uid] = fbPic;
			fb.FreeFriendPicWithID(uid);
		}
		else {
			fb.RequestFriendPicWithID(uid);
		}
		return;
	}
	
	public static void DisplayFBPicture(string uid, int x, int y) {
		if(CNGS.LocalUser.IsAuthenticated((int)CNGSConst.SocialNetworkType.FACEBOOK)==false){
			return;
		}
		if(friendPicHash.Contains(uid)==false) {
			LoadFriendsPicture(uid);
			return;
		}
		GUI.Label(new Rect(x,y, 50, 50),(Texture2D)friendPicHash[uid]);
	}

	public static Texture2D GetFontTexture(string text)
	{
		bool isASCII = Encoding.UTF8.GetByteCount(text) == text.Length;
		if(!isASCII && !systemFontHash.Contains(text))
		{
			bool ret = m_systemFont.CreateTextTexture(text, uint.MaxValue, 0);
			
			if(ret)
			{
				systemFontHash[text] = m_systemFont.GetTextTexture();
				m_systemFont.ReleaseTextTexture();
			}
		}
		
		return (Texture2D)systemFontHash[text];
	}
}
