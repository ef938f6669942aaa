/*
 * Asset holding authored quests; QuestManager builds its quest database from these lists.
 */
using UnityEngine;

public class QuestList : ScriptableObject 
{	
	public Quest[] _items;

	public Quest[] Items
	{
		get { return _items; }
	}
}
