/*
 * A GUI layer that lists pending gift messages from the local user's message queue. Open creates
 * the view only when it is not already the top layer, at least one message is waiting, and the
 * login flow is not running. Display redraws every frame: a box with a close button, then a scroll
 * view with one 50-pixel row per message. Each row has an optional Facebook picture of the sender,
 * an Accept button that marks the message for acknowledgement, and a label with sender, envelope
 * type, text and, for some gift types, currency amounts.
 */
using System;
using UnityEngine;

public class TestGiftView : SimpleGuiLayer 
{
    public TestGiftView()
    {
    }

    public static void Open()
    {
        SimpleGuiLayer topLayer = SimpleGuiLayer.GetTopLayer();
        // Returning here avoids stacking a second gift view on top of an open one.
        if(topLayer is TestGiftView)
        {
            return;
        }
        CNGSMessageQueue messageQueue = CNGS.LocalUser.GetMessageQueue();
        int n = messageQueue.GetNumMessagesToProcess();
        if(n > 0 && !CNGSLoginFlow.IsRunning())
        {
            new TestGiftView();
        }
    }
    
    private Vector2 scrollPosition;
    
    public override void Display()
    {
        // GUI.skin is shared, so this color and the scrollbar widths below also apply to later GUI
        // drawing.
        GUI.skin.box.normal.textColor = Color.magenta;
        GUI.Box(new Rect(50,50,Screen.width-100,Screen.height-100), "Gift List");
        
        if (GUI.Button(new Rect(Screen.width-100,50,50,50), "X"))
        {
            Destory();
        }
        CNGSMessageQueue messageQueue = CNGS.LocalUser.GetMessageQueue();
        int n = messageQueue.GetNumMessagesToProcess();
        GUI.skin.verticalScrollbar.fixedWidth = 30;
        GUI.skin.verticalScrollbarThumb.fixedWidth =30;
        // The content height is n*50, matching the row spacing. For example, three messages give a
        // 150-pixel scroll area.
        scrollPosition = GUI.BeginScrollView(new Rect(80,100,Screen.width-160,Screen.height-200),scrollPosition,
                                             new Rect(0,0,Screen.width-250,n*50));
        
        GUI.skin.label.alignment = TextAnchor.UpperLeft;
        for(int i=0; i < n;i++)
        {
            long msgId = messageQueue.GetMessageId(i);
            long evType = messageQueue.GetEnvelopeType(i);
            long senderId = messageQueue.GetSenderId(i);
            CNGSMessageQueue.MsgSubType msgType = messageQueue.GetMessageSubType(i);
            string msgText = messageQueue.GetMessageText(i);          
            String nick = messageQueue.GetSenderNickname(i);
            
            // The picture appears only when Facebook is authenticated and the sender ID, cast to
            // int, is found in the friend list.
            if (CNGS.LocalUser.IsAuthenticated((int)CNGSConst.SocialNetworkType.FACEBOOK))
            {
                CNGSRemoteUser user = CNGS.LocalUser.GetFriendList().FindRemoteUserByID((int)senderId);
                if (user != null)
                {
                    String id = user.GetIDForSocialNetwork(CNGSConst.SocialNetworkType.FACEBOOK);
                    TESTFriendView.DisplayFBPicture(id,0, i*50-5);                    
                }
            }
            

            
            CNGSMessageQueue.EnvelopeType evTypeType;
            // Values below 1000 are cast straight to the enum. Any value of 1000 or more, such as
            // 1005, is shown as CLIENT_ENVELOPE_TYPE.
            if(evType < 1000)
            {
                evTypeType =  (CNGSMessageQueue.EnvelopeType)evType;
            }
            else
            {
                evTypeType = CNGSMessageQueue.EnvelopeType.CLIENT_ENVELOPE_TYPE;
            }
            // GUI.Button is true only on the frame it is clicked. The dialog has no callback, and
            // the message is marked for acknowledgement immediately.
            if (GUI.Button(new Rect(50,i*50, 80,40), "Accept"))
            {   
                new SimpleDialogBox("Accept Gift", "You accept gift from "+nick, "OK", null, null);
                messageQueue.MarkMessageForAck(msgId);
            }
            String msg = "From "+nick +" [ "+evTypeType+" ] , "+msgText;
            // Currency amounts are added only for these three envelope type values, and only when
            // the subtype is GIFT_SC_MESSAGE or SUPPORT_SC_MESSAGE.
            if (evType == 100||evType == 40||evType == 41)
            {
                if(msgType == CNGSMessageQueue.MsgSubType.GIFT_SC_MESSAGE 
                   || msgType == CNGSMessageQueue.MsgSubType.SUPPORT_SC_MESSAGE)
                {
                    
                    long q1 = messageQueue.GetSoftCurrencyQuantity(i);
                    long q2 = messageQueue.GetHardCurrencyQuantity(i);
                    long q3 = messageQueue.GetExperienceQuantity(i);
                    msg += " ,Soft:"+q1+",Hard:"+q2+",Exp:"+q3;
                }
            }
            GUI.Label(new Rect(150,i*50+10,Screen.width,40), msg);
        }
        GUI.EndScrollView();
    }
}
