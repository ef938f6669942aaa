/*
 * Holds one gift message: whether it was accepted, sender ID and nickname, subtype, text, and
 * currency, experience and item quantities. The constructor sets senderId to -1, msgType to
 * NULL_MESSAGE, both strings to empty, and every quantity to zero.
 */
using UnityEngine;

public class TESTGiftData
{
    public bool accepted;
    public long senderId;
    public CNGSMessageQueue.MsgSubType msgType;
    public string msgText;
    public string senderNickname;
    
    public long softCurrencyQuantity ;
    public long hardCurrencyQuantity ;
    public long experienceQuantity  ;
    public long itemQuantity ;
    public long itemType ;

    public TESTGiftData()
    {
        accepted = false;
        senderId = -1;
        msgType = CNGSMessageQueue.MsgSubType.NULL_MESSAGE;
        msgText = string.Empty;
        senderNickname = string.Empty;
        
        softCurrencyQuantity = 0;
        hardCurrencyQuantity = 0;
        experienceQuantity = 0;
        itemQuantity = 0;
        itemType = 0;
    }

}
