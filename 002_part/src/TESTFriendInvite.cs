using UnityEngine;
using CNGSDefines;

/// <summary>
/// TESTFriendInvite page is a customized invitation page
/// Handling the customized invitations.
/// </summary>
public class TESTFriendInvite : SimpleGuiLayer
{
	// Interface for accessing social network (FB) information
	private CNGSSocialInterface facebook;
	// List of friends fetched through Facebook
	private CNGSRemoteUserList friendList;

	//For scrolling list of suggested friends
	private Vector2 scrollPosition;
	
	//Structure for sending the invitation
	private string gameLink="http://gcs.example/gcs/iphone/iphone.jsp?t=demogame&src=demogame&p=iphone";
	private string linkName="GServe Demo";
	private string linkCaption="The brotherhood welcomes you.";
	private string linkDescription="Be a T.O.O.L and join the largest brotherhood.";
	private string messageText="Get this awesome game!";
	//Icon image for the invitation
	private string imageUrl="http://images.example/gbro/images/demogame_icon_114x114.png";
	
	//Initialize friendlist, Facebook interface for loading friends and inviting them
	private TESTFriendInvite()
	{
		facebook = CNGSPlatform.getSocialInterface(CNGSConst.SocialNetworkType.FACEBOOK);
		friendList = CNGS.LocalUser.GetFriendList();
	}

	//Customized invite campaign's offer ID
	//got from the G-Serve Admin page
	private static int offerID = 38;
	
	/// <summary>
	/// When a new friend invite page is needed, 
	/// call this function
	/// </summary>
	public static new void Open()
	{
		SimpleGuiLayer topLayer = SimpleGuiLayer.GetTopLayer();
		if(topLayer is TESTFriendInvite)
		{
			return;
		}
		else
		{
			if(CNGSOfferManager.GetOffersCount() <= 0 )
			{
				new SimpleDialogBox("Invite Offer is Unavailable", "Please retry later ... ...", "OK", null, null);	
				return;
			}
		}

		if( !CNGSOfferManager.setOfferId(offerID) )
		{
			new SimpleDialogBox("Can't find invite offer", "Please retry later ... ...", "OK", null, null);	
			return;	
		}
		
		// start GameCenterAppLogin if not authenticated
		if(! CNGS.LocalUser.IsAuthenticated((int)CNGSConst.SocialNetworkType.FACEBOOK))
		{
			LoginFlowSetup.GServeStart(LoginFlowSetup.LoginType.GameCenterAppLogin);	
			return;
		}
		
		new TESTFriendInvite();
		
		// update the incentive for the invitation
		CNGSOfferManager.GetIncentive();
	}
	
	//The base function for the screen updates that need to be handled for this screen.
	public override void Display()
	{
		GUI.skin.box.normal.textColor = Color.magenta;
		GUI.Box(new Rect(50, 50, Screen.width-100, Screen.height-100), "Invite Friends");

		// close button
		if (GUI.Button(new Rect(Screen.width-100, 50, 50, 50), "X"))
		{
			Destory();
		}

		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		
		// enlarge scrollbar
		GUI.skin.verticalScrollbar.fixedWidth = 30f;	
		GUI.skin.verticalScrollbarThumb.fixedWidth = 30f;
		
		int friendCount = facebook.GetFriendsCount();
		scrollPosition = GUI.BeginScrollView(new Rect(80, 100, Screen.width-160, Screen.height-200), scrollPosition, 
			 								 new Rect(0, 0, Screen.width-250, friendCount*50));
		
		//Social network type used along with the Facebook ID
		int gServeSocialNetworkType = (int)CNGSConst.SocialNetworkType.FACEBOOK;

		// List all the suggested FB friends
		for(int i=0; i<friendCount; i++)
		{
			string socialNetworkID, nickName;
			socialNetworkID = facebook.GetFriendIDAtIndex(i);
			nickName = facebook.GetFriendNameAtIndex(i);
			
			//display the online friends avatar 
			if( i*50 + 5 > scrollPosition.y &&
			    i*50 - 5 < scrollPosition.y+Screen.height-200)
			{
				TESTFriendView.DisplayFBPicture(socialNetworkID ,0 ,i*50 - 5 );
			}
			
			//display the friend's name
			Texture2D t2d= TESTFriendView.GetFontTexture(nickName);
			if(t2d!=null)
			{
				GUI.Label(new Rect(50, i*50+10, 300, 40), t2d);
			}
			else
			{
				GUI.Label(new Rect(50, i*50+10, 300, 40), nickName);
			}
			
			if(friendList.FindRemoteUserBySNID(gServeSocialNetworkType, socialNetworkID)!=null)
			{
				// Friend is already on the handset
				GUI.Label(new Rect(320, i*50+10, 100, 40), "Playing");
			}
			else if(CNGSOfferManager.WasPreviouslyInvited(gServeSocialNetworkType, socialNetworkID))
			{
				// Friend has been invited already
				GUI.Label(new Rect(320, i*50+10, 100, 40), "Invited");
			}
			else if(GUI.Button(new Rect(320, i*50, 100, 40), "Invite Now"))
			{
				// Invite this friend
				int ret = CNGSOfferManager.SendInvite
				(
					gServeSocialNetworkType,
					socialNetworkID,
					messageText,
					false,
					gameLink,
					linkName,
					linkCaption,
					linkDescription,
					imageUrl
				);
				if(ret!=0)
				{
					new SimpleDialogBox("Error in Sending Invite", "Please retry later ... ...\n\n"+(CNGSConst.GOfferErrorCode)ret, "OK", null, null);	
				}
			}
		}
		GUI.EndScrollView();
	}
}
