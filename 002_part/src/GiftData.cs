/// <summary>
/// Plain holder for a received gift message: whether it was accepted, the sender, message type and
/// text, and quantities of currencies, experience and an item. The constructor starts it
/// unaccepted, with sender -1, type goldenTicket, empty text and all quantities zero.
/// </summary>
public class GiftData 
{

    public bool accepted;
	public long senderId;
	public CNGSMessageQueue.MsgSubType msgType;
	public string msgText;
	public long softCurrencyQuantity;
	public long hardCurrencyQuantity;
	public long experienceQuantity;
	public long itemQuantity;
	public long itemType;
		
	public GiftData() {
        accepted = false;
        senderId = -1;
        msgType = CNGSMessageQueue.MsgSubType.goldenTicket;
		msgText = string.Empty;
		softCurrencyQuantity = 0;
		hardCurrencyQuantity = 0;
		experienceQuantity = 0;
		itemQuantity = 0;
		itemType = 0;
	}
	
}
