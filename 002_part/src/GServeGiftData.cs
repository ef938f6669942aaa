/// <summary>
/// Holds one received gift message, with its sender, text and currency, experience and item
/// amounts, and lets it be accepted once. Accepting marks its message for acknowledgement in the
/// local user's message queue.
/// </summary>
public class GServeGiftData {
    private bool accepted;
    public long    messageId;
    public long    senderId;
    public string  nickName;
    public CNGSMessageQueue.MsgSubType msgType;
    public string  msgText;
    public long    softCurrencyQuantity;
    public long    hardCurrencyQuantity;
    public long    experienceQuantity;
    public long    itemQuantity;
    public long    itemType;

    public GServeGiftData() {
        accepted = false;
        senderId = -1;
        nickName = string.Empty;
        msgType = CNGSMessageQueue.MsgSubType.kMsgText;
        msgText = string.Empty;
        softCurrencyQuantity = 0;
        hardCurrencyQuantity = 0;
        experienceQuantity = 0;
        itemQuantity = 0;
        itemType = 0;
    }

    public bool IsAccepted {
        get { return accepted; }
    }

    /// <summary>
    /// Succeeds at most once. It returns false if the gift was already accepted or if IndexOf does
    /// not find it in the remote user manager's gift list. Only on success is messageId marked for
    /// ack and the flag set.
    /// </summary>
    public bool AcceptGift() {
        if (accepted) {
            return false;
        }
        // find index into list
        int index = GServeRemoteUserManager.Instance.GiftList.IndexOf(this);
        if (index == -1) {
            return false;
        }
        CNGSMessageQueue queue = GServeManager.Instance.LocalUser.GetMessageQueue();
        queue.MarkMessageForAck(messageId);
        accepted = true;
        return true;
    }
}
