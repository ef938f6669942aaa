using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class CNGSOfferManager
{
   #if !UNITY_EDITOR && UNITY_IPHONE
   private const string m_ExternalFileName = "__Internal";
   #else
   private const string m_ExternalFileName = "ngserv";
   #endif
   
   public enum OfferCategory
   {
      UNKNOWN = 0x0,
        FRIENDINVITE = 0x1, // Friend-To-Friend(Direct Reward To User)(Send Invite)
      FRIENDINSTALL = 0x2, // Friend-To-Friend(Friend Gets Reward)(Finished)
      FEATUREDINSTALL = 0x3, // Featured Offer(Install)(Finished)
      INVITE = FRIENDINVITE,
   }
   
   #region Imported Functions
   
   /* Offer Level Functions */
   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSOfferManager_isInitialized();
   
   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSOfferManager_isBusy();
   
   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSOfferManager_setOfferId(int offerId);
   
   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSOfferManager_setOfferIndex(int offerIndex);
   
   [DllImport (m_ExternalFileName)]
   private static extern bool CNGSOfferManager_GetIncentive();
    
   [DllImport (m_ExternalFileName)]
   private static extern void CNGSOfferManager_initializeZenmetorOffers();
    
    /* Friends Invite Feature */
    [DllImport (m_ExternalFileName)]
    private static extern int CNGSOfferManager_sendInvite(int snType, string pSnID, string pMessage, bool forceInvite, string link, string linkName, string linkCaption, string linkDescription, string imageUrl, string privacyStr);
    
    [DllImport (m_ExternalFileName)]
    private static extern int CNGSOfferManager_queueInvite(int snType, string pSnID, bool forceInvite);
    
    [DllImport (m_ExternalFileName)]
    private static extern void CNGSOfferManager_unqueueInvite(int snType, string pSnID);
    
    [DllImport (m_ExternalFileName)]
    private static extern void CNGSOfferManager_sendQueuedInvitations(string pMessage, string link, string linkName, string linkCaption, string linkDescription, string imageUrl, string privacyStr);
    
    [DllImport (m_ExternalFileName)]
    private static extern int CNGSOfferManager_getQueuedInvitationsLimit();
    
    [DllImport (m_ExternalFileName)]
    private static extern int CNGSOfferManager_refreshPreviouslyInvitedFriends();
    
    [DllImport (m_ExternalFileName)]
    private static extern bool CNGSOfferManager_wasPreviouslyInvited(int snType, string snID);
    
    [DllImport (m_ExternalFileName)]
    private static extern void CNGSOfferManager_resetOffers();
    
    [DllImport (m_ExternalFileName)]
    private static extern int CNGSOfferManager_getOffersCount();
    
    [DllImport (m_ExternalFileName)]
    private static extern string CNGSOfferManager_getShortDescriptionOfOffer();
    
    [DllImport (m_ExternalFileName)]
    private static extern string CNGSOfferManager_getLongDescriptionOfOffer();
    
    [DllImport (m_ExternalFileName)]
    private static extern int CNGSOfferManager_getNumIncentivesInOffer();
    
    [DllImport (m_ExternalFileName)]
    private static extern bool CNGSOfferManager_offerHasFriendInviteIncentive();
    
    [DllImport (m_ExternalFileName)]
    private static extern bool CNGSOfferManager_offerHasFriendInstallIncentive();
    
    [DllImport (m_ExternalFileName)]
    private static extern int CNGSOfferManager_getFriendInviteIncentiveQuantityForOffer();
    
    [DllImport (m_ExternalFileName)]
    private static extern int CNGSOfferManager_getFriendInstallIncentiveQuantityForOffer();
    
    [DllImport (m_ExternalFileName)]
    private static extern string CNGSOfferManager_getFriendInviteIncentiveUnitForOffer();
    
    [DllImport (m_ExternalFileName)]
    private static extern string CNGSOfferManager_getFriendInstallIncentiveUnitForOffer();

   /* Incentive Level Functions */
   [DllImport (m_ExternalFileName)]
   private static extern int CNGSOfferManager_getIncentivesCount();   // Gets the number of incentives in the offer.

   [DllImport (m_ExternalFileName)]
   private static extern int CNGSOfferManager_getIncentiveQuantity(int index);  // Gets quantity for a given incentive in the offer.

   [DllImport (m_ExternalFileName)]
   private static extern string CNGSOfferManager_getIncentiveUnit(int index);   // Gets unit for a given incentive in the offer.

   [DllImport (m_ExternalFileName)]
   private static extern string CNGSOfferManager_getIncentiveOfferedGameName(int index); // Gets name of the game offered for the incentive.

   [DllImport (m_ExternalFileName)]
   private static extern int CNGSOfferManager_getIncentiveOfferCategory(int index); // Gets game offer category [i.e Friend-Invite(Type 1), Friend-Install(Type 2), Regular-Install(Type 3)].

   [DllImport (m_ExternalFileName)]
   private static extern string CNGSOfferManager_getIncentiveFriendIdentifier(int index);   // Gets the social network ID of the friend or "None" if it was not an incentive for referring a friend.

   [DllImport (m_ExternalFileName)]
   private static extern void CNGSOfferManager_RewardAllIncentives();
   #endregion
   
   //! ------------------------------------------
   //!         Offer Level Functions
   //! ------------------------------------------
   #region Offer Level Functions Wrapping
   /// <summary>
   /// Identifies if the OfferManager is initialized.
   /// </summary>
   /// <returns>
   /// The initialized.
   /// </returns>
    public static bool IsInitialized()
    {
        return CNGSOfferManager_isInitialized();
    }
    
    /// <summary>
    /// Identifies if the OfferManager is busy or is available.
    /// </summary>
    /// <returns>
    /// The is busy.
    /// </returns>
    public static bool IsBusy()
    {
        return CNGSOfferManager_isBusy();
    }
    
   /// <summary>
   /// Refreshes offers so the number of offer in the list shall be showing zero...
   /// </summary>
   public static void ResetOffers()
   {
      CNGSOfferManager_resetOffers();
   }

   /// <summary>
   /// Sets the offer id.
   /// </summary>
   /// <returns>
   /// <c>true</c> if the function sets the offer id, otherwise <c>false</c>.
   /// </returns>
   public static bool setOfferId(int offerId)
   {
      return CNGSOfferManager_setOfferId(offerId);
   }

   /// <summary>
   /// Sets the offer index.
   /// </summary>
   /// <returns>
   /// <c>true</c> if the function sets the offer index, otherwise <c>false</c>.
   /// </returns>
   public static bool setOfferIndex(int offerIndex)
   {
      return CNGSOfferManager_setOfferIndex(offerIndex);
   }

   /// <summary>
   /// Initialize ZenmetorOffers processing. Right now this only works for the Friends Invite offer.
   /// After all it's processed and the user completes the invitation to his friend, a callback 
   /// here will take place <see cref="CNGSAccountManager.OnInitializeZenmetorOffersDone"/>. Then
   /// the incentives are checked and if there are any reward incentives, a callback will occur.
   /// <see cref="CNGSAccountManager.OnReceivedIncentive"/> where the fun begins... so do as many
   /// incentives as you want.
   /// </summary>
   public static void InitializeZenmetorOffers()
   {
      CNGSOfferManager_initializeZenmetorOffers();
   }

   /// <summary>
   /// Gets incentive identifier..after all the treatment of initializeZenmetorOffers.
   /// </summary>
   /// <returns>
   /// Returns true if OfferManager_GetIncentive is being executed, otherwise false.
   /// </returns>
    public static bool GetIncentive()
    {
        return CNGSOfferManager_GetIncentive();
    }
    
    /// <summary>
    /// This returns the user's daily limit to send invitations to friends,
    /// meaning that it won't allow to invite friends via Deferrize after this limit is reached.
    /// </summary>
    /// <returns>
    /// The queued invitations limit.
    /// </returns>
    public static int GetQueuedInvitationsLimit()
    {
        return CNGSOfferManager_getQueuedInvitationsLimit();
    }
    
    /// <summary>
    /// This allows to send invitation given a social network type, a set of links to be sent to each invitee,
    /// a message, and specific data to display to the invitee, such as image Url, description of the link, etc.
    /// </summary>
    /// <returns>
    /// 0x0 Meaning that it doesn't check to see if the user was already invited, it'll send the invitation anyway.<br />
    /// 0x1 Meaning that it failed to send the invitation.<br />
    /// 0x2 Meaning that it successfully sent the invitation.<br />
    /// 0x3 Meaning that it did not find any social network id for current social network type.<br />
    /// 0x4 Meaning the current player does not have any friends for the current social network type.<br />
    /// 0x5 User canceled the invitation.<br />
    /// 0x6 Same as 0x1 but for TWITTER. It failed to send the message to the twitter account.<br />
    /// -1 Something else happend, and it should be taken as a fail.<br />
    /// </returns>
    /// <param name='snType'>
    /// The social network type to send this invitation.<br />
    /// A value of CNGSConst.SocialNetworkType as an int, e.g. (int)CNGSConst.SocialNetworkType.FACEBOOK.<br />
    /// </param>
    /// <param name='snID'>
    /// The social network ID to send this invitation to. E.g: twitter @handle, facebook id, etc.<br />
    /// Remark: If sending via Email, it does not need to be a facebook id, twitter or G+
    /// social network id, instead it should be the contact name of that person.
    /// </param>
    /// <param name='message'>
    /// The message to send along with the invitation.<br />
    /// Remark: In some social networks, such as twitter, this message here is the only one used to
    /// send along with 'link', which will be the message plus a space, and then the tracking link.
    /// Therefore, for twitter, everything should be in this variable, even the tracking link.
    /// </param>
    /// <param name='forceInvite'>
    /// Whether to send the invitation anyway, if the user was already invited before.<br />
    /// If true, this will not check if the social network ID specified was already invited.
    /// </param>
    /// <param name='link'>
    /// The TRAKING link to be sent, this usually is a link that will redirect the invitee
    /// directly to the game with possibly the invite for a gift.
    /// </param>
    /// <param name='linkDescription'>
    /// A brief description of the contents of the link sent here... Something like: To connect to your friends... etc...
    /// </param>
    /// <param name='imageUrl'>
    /// The image url, Remember it needs to be the full URL, i.e.: http://www.example.com/images/friend_invite_track_icon_test.png
    /// The limit is 2048 UTF-8 Bytes including message, link extra MACRO variables expanded, etc.
    /// (fort twitter).
    /// </param>
    public static int SendInvite(int snType, string snID, string message, bool forceInvite, string link, string linkDescription, string imageUrl)
    {
        return CNGSOfferManager_sendInvite(snType, snID, message, forceInvite, link, string.Empty, string.Empty, linkDescription, imageUrl, string.Empty);
    }
    
    /// <summary>
    /// This allows to send invitation given a social network type, a set of links to be sent to each invitee,
    /// a message, and specific data to display to the invitee, such as, linkName, linkCaption, image Url,
    /// description of the link, etc.
    /// </summary>
    /// <returns>
    /// 0x0 Meaning that it doesn't check to see if the user was already invited, it'll send the invitation anyway.<br />
    /// 0x1 Meaning that it failed to send the invitation.<br />
    /// 0x2 Meaning that it successfully sent the invitation.<br />
    /// 0x3 Meaning that it did not find any social network id for current social network type.<br />
    /// 0x4 Meaning the current player does not have any friends for the current social network type.<br />
    /// 0x5 User canceled the invitation.<br />
    /// 0x6 Same as 0x1 but for TWITTER. It failed to send the message to the twitter account.<br />
    /// -1 Something else happend, and it should be taken as a fail.<br />
    /// </returns>
    /// <param name='snType'>
    /// The social network type to send this invitation.<br />
    /// A value of CNGSConst.SocialNetworkType as an int, e.g. (int)CNGSConst.SocialNetworkType.FACEBOOK.<br />
    /// </param>
    /// <param name='snID'>
    /// The social network ID to send this invitation to. E.g: twitter @handle, facebook id, etc.<br />
    /// Remark: If sending via Email, it does not need to be a facebook id, twitter or G+
    /// social network id, instead it should be the contact name of that person.
    /// </param>
    /// <param name='message'>
    /// The message to send along with the invitation.<br />
    /// Remark: In some social networks, such as twitter, this message here is the only one used to
    /// send along with 'link', which will be the message plus a space, and then the tracking link.
    /// Therefore, for twitter, everything should be in this variable, even the tracking link.
    /// </param>
    /// <param name='forceInvite'>
    /// Whether to send the invitation anyway, if the user was already invited before.<br />
    /// If true, this will not check if the social network ID specified was already invited.
    /// </param>
    /// <param name='link'>
    /// The TRAKING link to be sent, this usually is a link that will redirect the invitee
    /// directly to the game with possibly the invite for a gift.
    /// </param>
    /// <param name='linkCaption'>
    /// A second caption, possibly the text to show under the link.
    /// </param>
    /// <param name='linkName'>
    /// The invitation title. Like: Send Facebook/Email Invitation...
    /// </param>
    /// <param name='linkDescription'>
    /// A brief description of the contents of the link sent here... Something like: To connect to your friends... etc...
    /// </param>
    /// <param name='imageUrl'>
    /// The image url, Remember it needs to be the full URL, i.e.: http://www.example.com/images/friend_invite_track_icon_test.png
    /// The limit is 2048 UTF-8 Bytes including message, link extra MACRO variables expanded, etc.
    /// (fort twitter).
    /// </param>
    public static int SendInvite(int snType, string snID, string message, bool forceInvite, string link, string linkName, string linkCaption, string linkDescription, string imageUrl)
    {
        return CNGSOfferManager_sendInvite(snType, snID, message, forceInvite, link, linkName, linkCaption, linkDescription, imageUrl, string.Empty);
    }
    
    /// <summary>
    /// This allows to send invitation given a social network type, a set of links to be sent to each invitee,
    /// a message, and specific data to display to the invitee, such as, linkName, linkCaption, image Url,
    /// privacy, description of the link, etc.
    /// </summary>
    /// <returns>
    /// 0x0 Meaning that it doesn't check to see if the user was already invited, it'll send the invitation anyway.<br />
    /// 0x1 Meaning that it failed to send the invitation.<br />
    /// 0x2 Meaning that it successfully sent the invitation.<br />
    /// 0x3 Meaning that it did not find any social network id for current social network type.<br />
    /// 0x4 Meaning the current player does not have any friends for the current social network type.<br />
    /// 0x5 User canceled the invitation.<br />
    /// 0x6 Same as 0x1 but for TWITTER. It failed to send the message to the twitter account.<br />
    /// -1 Something else happend, and it should be taken as a fail.<br />
    /// </returns>
    /// <param name='snType'>
    /// The social network type to send this invitation.<br />
    /// A value of CNGSConst.SocialNetworkType as an int, e.g. (int)CNGSConst.SocialNetworkType.FACEBOOK.<br />
    /// </param>
    /// <param name='snID'>
    /// The social network ID to send this invitation to. E.g: twitter @handle, facebook id, etc.<br />
    /// Remark: If sending via Email, it does not need to be a facebook id, twitter or G+
    /// social network id, instead it should be the contact name of that person.
    /// </param>
    /// <param name='message'>
    /// The message to send along with the invitation.<br />
    /// Remark: In some social networks, such as twitter, this message here is the only one used to
    /// send along with 'link', which will be the message plus a space, and then the tracking link.
    /// Therefore, for twitter, everything should be in this variable, even the tracking link.
    /// </param>
    /// <param name='forceInvite'>
    /// Whether to send the invitation anyway, if the user was already invited before.<br />
    /// If true, this will not check if the social network ID specified was already invited.
    /// </param>
    /// <param name='link'>
    /// The TRAKING link to be sent, this usually is a link that will redirect the invitee
    /// directly to the game with possibly the invite for a gift.
    /// </param>
    /// <param name='linkCaption'>
    /// A second caption, possibly the text to show under the link.
    /// </param>
    /// <param name='linkName'>
    /// The invitation title. Like: Send Facebook/Email Invitation...
    /// </param>
    /// <param name='linkDescription'>
    /// A brief description of the contents of the link sent here... Something like: To connect to your friends... etc...
    /// </param>
    /// <param name='imageUrl'>
    /// The image url, Remember it needs to be the full URL, i.e.: http://www.example.com/images/friend_invite_track_icon_test.png
    /// The limit is 2048 UTF-8 Bytes including message, link extra MACRO variables expanded, etc.
    /// (fort twitter).
    /// </param>
    /// <param name='privacyStr'>
    /// A Privacy Object String,  i.e.: { value: ALL_FRIENDS }
    /// </param>
    public static int SendInvite(int snType, string snID, string message, bool forceInvite, string link, string linkName, string linkCaption, string linkDescription, string imageUrl, string privacyStr)
    {
        return CNGSOfferManager_sendInvite(snType, snID, message, forceInvite, link, linkName, linkCaption, linkDescription, imageUrl, privacyStr);
    }
    
    /// <summary>
    /// This allows to enqueue invitations to be send later using SendQueuedInvitations below.
    /// </summary>
    /// <returns>
    /// 0x0 Meaning that it doesn't check to see if the user was already invited, it'll send the invitation anyway.<br />
    /// 0x1 Meaning that it failed to send the invitation.<br />
    /// 0x2 Meaning that it successfully sent the invitation.<br />
    /// 0x3 Meaning that it did not find any social network id for current social network type.<br />
    /// 0x4 Meaning the current player does not have any friends for the current social network type.<br />
    /// 0x5 User canceled the invitation.<br />
    /// 0x6 Same as 0x1 but for TWITTER. It failed to send the message to the twitter account.<br />
    /// -1 Something else happend, and it should be taken as a fail.<br />
    /// </returns>
    /// <param name='snType'>
    /// The social network type to send this invitation later.<br />
    /// A value of CNGSConst.SocialNetworkType as an int, e.g. (int)CNGSConst.SocialNetworkType.FACEBOOK.<br />
    /// </param>
    /// <param name='snID'>
    /// The social network ID to send this invitation to later. E.g: twitter @handle, facebook id, etc.<br />
    /// </param>
    /// <param name='forceInvite'>
    /// Whether to send the invitation anyway, if the user was already invited before.<br />
    /// If true, this will not check if the social network ID specified was already invited.
    /// </param>
    public static int QueueInvite(int snType, string snID, bool forceInvite)
    {
        return CNGSOfferManager_queueInvite(snType, snID, forceInvite);
    }
    
    /// <summary>
    /// This allows to unqueue the invitation queued with QueueInvitation above.
    /// </summary>
    /// <param name='snType'>
    /// The social network type to unqueue the queue invitation.<br />
    /// A value of CNGSConst.SocialNetworkType as an int, e.g. (int)CNGSConst.SocialNetworkType.FACEBOOK.<br />
    /// </param>
    /// <param name='snID'>
    /// The social network ID to unqueue the queue invitation for. E.g: twitter @handle, facebook id, etc.<br />
    /// Remark: If this SNID was not queued to be invited, then nothing is done.
    /// </param>
    public static void UnqueueInvite(int snType, string snID)
    {
        CNGSOfferManager_unqueueInvite(snType, snID);
    }
    
    /// <summary>
    /// This sends the invitations enqueued with QueueInviation above. Basically this is an alternative way
    /// of sending invitations, where you can use QueueInvitation with some invites, then call RefreshPreviouslyInvitedFriends
    /// to call WasPreviouslyInvited on some of these queued and finally call SendQueuedInvitations that will send only
    /// those that it was not previously invited.
    /// </summary>
    /// <param name='message'>
    /// The message to send along with the invitation.
    /// </param>
    /// <param name='link'>
    /// The TRAKING link to be sent for those unqueued best not to be shared with the queued ones, this usually is a link
    /// that will redirect the invitee directly to the game with possibly the invite for a gift.
    /// </param>
    /// <param name='linkDescription'>
    /// A brief description of the contents of the link sent here... Something like: To connect to your friends... etc...
    /// </param>
    /// <param name='imageUrl'>
    /// The image url, Remember it needs to be the full URL, i.e.: http://www.example.com/images/friend_invite_track_icon_test.png
    /// The limit is 2048 UTF-8 Bytes including message, link extra MACRO variables expanded, etc.
    /// (fort twitter).
    /// </param>
    public static void SendQueuedInvitations(string message, string link, string linkDescription, string imageUrl)
    {
        CNGSOfferManager_sendQueuedInvitations(message, link, string.Empty, string.Empty, linkDescription, imageUrl, string.Empty);
    }
    
    /// <summary>
    /// This sends the invitations enqueued with QueueInviation above. Basically this is an alternative way
    /// of sending invitations, where you can use QueueInvitation with some invites, then call RefreshPreviouslyInvitedFriends
    /// to call WasPreviouslyInvited on some of these queued and finally call SendQueuedInvitations that will send only
    /// those that it was not previously invited.
    /// </summary>
    /// <param name='message'>
    /// The message to send along with the invitation.
    /// </param>
    /// <param name='link'>
    /// The TRAKING link to be sent for those unqueued best not to be shared with the queued ones, this usually is a link
    /// that will redirect the invitee directly to the game with possibly the invite for a gift.
    /// </param>
    /// <param name='linkName'>
    /// The invitation title. Like: Send Facebook/Email Invitation...
    /// </param>
    /// <param name='linkCaption'>
    /// A second caption, possibly the text to show under the link.
    /// </param>
    /// <param name='linkDescription'>
    /// A brief description of the contents of the link sent here... Something like: To connect to your friends... etc...
    /// </param>
    /// <param name='imageUrl'>
    /// The image url, Remember it needs to be the full URL, i.e.: http://www.example.com/images/friend_invite_track_icon_test.png
    /// The limit is 2048 UTF-8 Bytes including message, link extra MACRO variables expanded, etc.
    /// (fort twitter).
    /// </param>
    public static void SendQueuedInvitations(string message, string link, string linkName, string linkCaption, string linkDescription, string imageUrl)
    {
        CNGSOfferManager_sendQueuedInvitations(message, link, linkName, linkCaption, linkDescription, imageUrl, string.Empty);
    }
    
    /// <summary>
    /// This sends the invitations enqueued with QueueInviation above. Basically this is an alternative way
    /// of sending invitations, where you can use QueueInvitation with some invites, then call RefreshPreviouslyInvitedFriends
    /// to call WasPreviouslyInvited on some of these queued and finally call SendQueuedInvitations that will send only
    /// those that it was not previously invited.
    /// </summary>
    /// <param name='message'>
    /// The message to send along with the invitation.
    /// </param>
    /// <param name='link'>
    /// The TRAKING link to be sent for those unqueued best not to be shared with the queued ones, this usually is a link
    /// that will redirect the invitee directly to the game with possibly the invite for a gift.
    /// </param>
    /// <param name='linkName'>
    /// The invitation title. Like: Send Facebook/Email Invitation...
    /// </param>
    /// <param name='linkCaption'>
    /// A second caption, possibly the text to show under the link.
    /// </param>
    /// <param name='linkDescription'>
    /// A brief description of the contents of the link sent here... Something like: To connect to your friends... etc...
    /// </param>
    /// <param name='imageUrl'>
    /// The image url, Remember it needs to be the full URL, i.e.: http://www.example.com/images/friend_invite_track_icon_test.png
    /// The limit is 2048 UTF-8 Bytes including message, link extra MACRO variables expanded, etc.
    /// (fort twitter).
    /// </param>
    /// <param name='privacyStr'>
    /// A Privacy Object String,  i.e.: { value: ALL_FRIENDS }
    /// </param>
    public static void SendQueuedInvitations(string message, string link, string linkName, string linkCaption, string linkDescription, string imageUrl, string privacyStr)
    {
        CNGSOfferManager_sendQueuedInvitations(message, link, linkName, linkCaption, linkDescription, imageUrl, privacyStr);
    }
    
    /// <summary>
    /// This function, looks at the current social networks of your player's friend account,
    /// checks the social network type of every friend the player has and compares this with a database ... something like so:
    ///     for all friends of the players {
    ///        social_network type = friend.social_network_type...
    ///        social_network_id = friend.social_network_id...
    ///        select * from friends_invitations where social_network_id = "SNID", social_network_type = "SNTYPE";
    ///        if ( the invitee was already invited )
    ///            add to list of friends already invited ...
    ///        else
    ///            add to list of friends not invited yet.. basically nothing happens
    ///     }
    /// The idea is to use this followed by <see cref="CNGSOfferManager.WasPreviouslyInvited"/> to properly display in windows
    /// the friends that were previously invited. Also using <see cref="CNGSRemoteUserList.GetElementAt"/>
    /// </summary>
    public static void RefreshPreviouslyInvitedFriends()
    {
        CNGSOfferManager_refreshPreviouslyInvitedFriends();
    }

    /// <summary>
    /// Checks if the Friend was previously invited.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this friend with by his/her id was invited, otherwise <c>false</c>.
    /// </returns>
    public static bool WasPreviouslyInvited(int snType, string snID)
   {
      return CNGSOfferManager_wasPreviouslyInvited(snType, snID);
   }
   

   /// <summary>
   /// Gets how many offers are available...so for instance friends invite offer count 0x1, friends install offer count 0x1,
   /// featured offer count number of available featured offer for extra cash or things like that.
   /// </summary>
   public static int GetOffersCount()
   {
      return CNGSOfferManager_getOffersCount();
   }

   /// <summary>
   /// Gets the short description of our offer.
   /// </summary>
   public static string GetShortDescriptionOfOffer()
   {
      return CNGSOfferManager_getShortDescriptionOfOffer();
   }

   /// <summary>
   /// Gets the long description of our offer.
   /// </summary>
   public static string GetLongDescriptionOfOffer()
   {
      return CNGSOfferManager_getLongDescriptionOfOffer();
   }

   /// <summary>
   /// Gets the number of incentives in offer...so current offer you may be getting some extra cash + some easter eggs + 
   /// something else maybe.
   /// </summary>
   public static int GetNumIncentivesInOffer()
   {
      return CNGSOfferManager_getNumIncentivesInOffer();
   }

   /// <summary>
   /// Verifies if our offer has a friends invite type incentive.., that is just to complement the treatment of the 
   /// Type 1 Offer.
   /// </summary>
   public static bool OfferHasFriendInviteIncentive()
   {
      return CNGSOfferManager_offerHasFriendInviteIncentive();
   }

   /// <summary>
   /// Verifies if our offer has a friends install type incentive.
   /// </summary>
   public static bool OfferHasFriendInstallIncentive()
   {
      return CNGSOfferManager_offerHasFriendInstallIncentive();
   }

   /// <summary>
   /// Gets quantity for a given incentive in the Offer...like in our case the 
   /// number of credits we get for sending a friend.
   /// </summary>
   public static int GetFriendInviteIncentiveQuantityForOffer()
   {
      return CNGSOfferManager_getFriendInviteIncentiveQuantityForOffer();
   }

   /// <summary>
   /// Gets the unit for a given incentive in the Offer...like in our case the units are credits.
   /// </summary>
   public static string GetFriendInviteIncentiveUnitForOffer()
   {
      return CNGSOfferManager_getFriendInviteIncentiveUnitForOffer();
   }
   
   /// <summary>
   /// Gets the number of credits the invited friend that installed the game got.
   /// </summary>
   public static int GetFriendInstallIncentiveQuantityForOffer()
   {
      return CNGSOfferManager_getFriendInstallIncentiveQuantityForOffer();
   }
   
   /// <summary>
   /// Gets the unit for a given incentive in the Offer...like in our case the units are credits too.
   /// </summary>
   public static string GetFriendInstallIncentiveUnitForOffer()
   {
      return CNGSOfferManager_getFriendInstallIncentiveUnitForOffer();
   }

   /// <summary>
   /// Gets the number of incentives in the offer.
   /// </summary>
   /// <returns>
   /// The incentives count.
   /// </returns>
   public static int GetIncentivesCount()
   {
      return CNGSOfferManager_getIncentivesCount();
   }

   /// <summary>
   /// Gets quantity for a given incentive in the offer.
   /// </summary>
   /// <returns>
   /// The value for this incentive index.
   /// </returns>
   public static int GetIncentiveQuantity(int index)
   {
      return CNGSOfferManager_getIncentiveQuantity(index);
   }

   /// <summary>
   /// Gets unit for a given incentive in the offer....in this case credits for instance.
   /// </summary>
   /// <returns>
   /// The unit for this incentive index.
   /// </returns>
   public static string GetIncentiveUnit(int index)
   {
      return CNGSOfferManager_getIncentiveUnit(index);
   }

   /// <summary>
   /// Gets name of the game offered for the incentive.
   /// </summary>
   /// <returns>
   /// The offered game name.
   /// </returns>
   public static string GetIncentiveOfferedGameName(int index)
   {
      return CNGSOfferManager_getIncentiveOfferedGameName(index);
   }

   /// <summary>
   /// Gets game offer category [i.e Friend-Invite(Type 1), Friend-Install(Type 2)]
   /// returns either 0x1 or 0x2
   /// </summary>
   public static int GetIncentiveOfferCategory(int index)
   {
      return CNGSOfferManager_getIncentiveOfferCategory(index);
   }

   /// <summary>
   /// Gets the social network ID of the friend or "None" if it was not an incentive 
   /// for referring a friend and if it deos have one, it was the Twitter username or something else.
   /// </summary>
   public static string GetIncentiveFriendIdentifier(int index)
   {
      return CNGSOfferManager_getIncentiveFriendIdentifier(index);
   }

   /// <summary>
   /// Reward all incentives.
   /// </summary>
   public static void RewardAllIncentives()
   {
      CNGSOfferManager_RewardAllIncentives();
   }
   #endregion
}
