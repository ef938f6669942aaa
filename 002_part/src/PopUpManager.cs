using UnityEngine;

public delegate string PathFromGUIDDelegate(string path);

public struct PopupInfo
{
	public int PopupID;
	public string Title;
	public string Message;
	public int IconOneID;
	public int IconTwoID;
	public string ButtonOneLabel;
	public string ButtonTwoLabel;
	public string ButtonThreeLabel;
	public MonoBehaviour ButtonOneScriptToInvoke;
	public MonoBehaviour ButtonTwoScriptToInvoke;
	public MonoBehaviour ButtonThreeScriptToInvoke;
	public MonoBehaviour ButtonCancelScriptToInvoke;
	public string ButtonOneMethodToInvoke;
	public string ButtonTwoMethodToInvoke;
	public string ButtonThreeMethodToInvoke;
	public string ButtonCancelMethodToInvoke;
}

public enum SaveValueType
{
	Invalid,
	Object,
	Array,
	String,
	Number,
	Bool
}

public enum QuestType
{
	QuestWord,
	QuestReachLevel,
	QuestFarm,
	QuestHarvest,
	QuestBuild,
	QuestShop,
	QuestFriend,
	QuestRefine,
	QuestSend,
	QuestPurify,
	QuestEmploy,
	QuestVisit,
	
	NumberOfQuest,
}

public struct QuestPopupInfo
{
	public int QuestTypeID;
	public string Title;
	public string Message;
	public string SendingMessage;
	public int IconOneID;
	public string RewardLabelSoft;
	public string RewardLabelXp;
	public string SendLabelTime;
	public string ButtonOneLabel;
	public string ButtonTwoLabel;
	public MonoBehaviour ButtonOneScriptToInvoke;
	public MonoBehaviour ButtonTwoScriptToInvoke;
	public MonoBehaviour ButtonCancelScriptToInvoke;
	public string ButtonOneMethodToInvoke;
	public string ButtonTwoMethodToInvoke;
	public string ButtonCancelMethodToInvoke;
}
