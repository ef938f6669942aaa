using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class CNGSMessageQueue : CNGSServerObject
{
#if UNITY_IPHONE
	private const string m_ExternalFileName = "__Internal";
#else
	private const string m_ExternalFileName = "ngserv";
#endif

	[DllImport (m_ExternalFileName)]
	private static extern long CNGSMessageQ_GetEnvelopeTypeFromUnityMessage(IntPtr messageQ, int msgIndex);

	public enum EnvelopeType
	{
		INVALID = 0,
		FRIENDREQUEST = 2,
		NULL = 10,
		TESTMESSAGE = GENERIC_NOTIFY,
		GENERIC_NOTIFY = 11,
		TEXT = 20,
		LAUNCHURL = 30,
		LAUNCHURL_PROMPT,
		GIFT = 40,
		GLUGIFT,
		BONUS = 50,
		BONUS_SKU,
		JSON = 100,
		PROMPT = 300,
		CUSTOM_START = 1000,
		CLIENT_ENVELOPE_TYPE = CUSTOM_START
	};

	public enum MsgType
	{
		SYSTEM_MSG = EnvelopeType.JSON,
		GIFT = EnvelopeType.GIFT,
		REWARD = EnvelopeType.GLUGIFT
	};
	
	[DllImport (m_ExternalFileName)]
	private static extern long CNGSMessageQ_GetMessageIdByIndex(IntPtr messageQ, int msgIndex);
	
	[DllImport (m_ExternalFileName)]
	private static extern long CNGSMessageQ_GetSoftCurrencyQuantityFromUnityMessage(IntPtr messageQ, int msgIndex);
	
	[DllImport (m_ExternalFileName)]
	private static extern long CNGSMessageQ_GetHardCurrencyQuantityFromUnityMessage(IntPtr messageQ, int msgIndex);

	[DllImport (m_ExternalFileName)]
	private static extern long CNGSMessageQ_GetExperienceQuantityFromUnityMessage(IntPtr messageQ, int msgIndex);
	
	[DllImport (m_ExternalFileName)]
	private static extern long CNGSMessageQ_GetItemQuantityFromUnityMessage(IntPtr messageQ, int msgIndex);

	[DllImport (m_ExternalFileName)]
	private static extern long CNGSMessageQ_GetItemTypeFromUnityMessage(IntPtr messageQ, int msgIndex);

	[DllImport (m_ExternalFileName)]
	private static extern long CNGSMessageQ_GetSenderIdFromUnityMessage(IntPtr messageQ, int msgIndex);

	public enum MsgSubType
	{
		IGNORED,
		INVALID,
		BASE,
		TEXT,
		AWARD,
		GIFT,
		LAUNCH_URL,
		PROMPT,
		MSG_MULTIPLE,
		NULL_MESSAGE,
		COINPUSH,
		SUPPORT_SC_MESSAGE,
		goldenTicket,
		kMsgText = TEXT,
		GIFT_SC_MESSAGE = GIFT
	};

	[DllImport(m_ExternalFileName)]
	private static extern MsgSubType CNGSMessageQ_GetMessageSubTypeFromUnityMessage(IntPtr messageQ, int msgIndex);

	[DllImport (m_ExternalFileName)]
	private static extern string CNGSMessageQ_GetMessageTextFromUnityMessage(IntPtr messageQ, int msgIndex);

	[DllImport (m_ExternalFileName)]
	private static extern string CNGSMessageQ_GetSenderNicknameFromUnityMessage(IntPtr messageQ, int msgIndex);
	
	[DllImport (m_ExternalFileName)]
	private static extern int CNGSMessageQ_GetNumMessagesToProcess(IntPtr messageQ);

	[DllImport (m_ExternalFileName)]
	private static extern bool CNGSMessageQ_MarkMessageForAck(IntPtr messageQ, long msgId);

	[DllImport (m_ExternalFileName)]
	private static extern int CNGSMessageQ_GetNumMessagesToAck(IntPtr messageQ);

	public CNGSMessageQueue(IntPtr ptr) : base(ptr){		
	}

	public long GetEnvelopeType(int msgIndex)
	{
		return CNGSMessageQ_GetEnvelopeTypeFromUnityMessage(m_ptr, msgIndex);
	}

	public long GetMessageId(int msgIndex)
	{
		return CNGSMessageQ_GetMessageIdByIndex(m_ptr, msgIndex);
	}
	
	public long GetSoftCurrencyQuantity(int msgIndex)
	{
		return CNGSMessageQ_GetSoftCurrencyQuantityFromUnityMessage(m_ptr, msgIndex);
	}
	
	public long GetHardCurrencyQuantity(int msgIndex)
	{
		return CNGSMessageQ_GetHardCurrencyQuantityFromUnityMessage(m_ptr, msgIndex);
	}
	
	public long GetExperienceQuantity(int msgIndex)
	{
		return CNGSMessageQ_GetExperienceQuantityFromUnityMessage(m_ptr, msgIndex);
	}
	
	public long GetItemQuantity(int msgIndex)
	{
		return CNGSMessageQ_GetItemQuantityFromUnityMessage(m_ptr, msgIndex);
	}
	
	public long GetItemType(int msgIndex)
	{
		return CNGSMessageQ_GetItemTypeFromUnityMessage(m_ptr, msgIndex);
	}

	public long GetSenderId(int msgIndex)
	{
		return CNGSMessageQ_GetSenderIdFromUnityMessage(m_ptr, msgIndex);
	}
	
	public MsgSubType GetMessageSubType(int msgIndex)
	{
		return CNGSMessageQ_GetMessageSubTypeFromUnityMessage(m_ptr, msgIndex);
	}

	public string GetMessageText(int msgIndex)
	{
		return CNGSMessageQ_GetMessageTextFromUnityMessage(m_ptr, msgIndex);
	}

	public string GetSenderNickname(int msgIndex)
	{
		return CNGSMessageQ_GetSenderNicknameFromUnityMessage(m_ptr, msgIndex);
	}

	public bool MarkMessageForAck(long msgId)
	{
		return CNGSMessageQ_MarkMessageForAck(m_ptr, msgId);
	}

	public int GetNumMessagesToAck()
	{
		return CNGSMessageQ_GetNumMessagesToAck(m_ptr);
	}

	public int GetNumMessagesToProcess()
	{
		return CNGSMessageQ_GetNumMessagesToProcess(m_ptr);
	}
}
