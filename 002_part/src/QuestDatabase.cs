/*
 * Builds a name-keyed lookup of the enabled, valid quests from every quest list, in list order.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestDatabase
{
	Dictionary<string, Quest> _database;

	public QuestDatabase(QuestList[] questLists)
	{
		_database = new Dictionary<string, Quest>();

		foreach (QuestList questList in questLists)
		{
			foreach (Quest quest in questList.Items)
			{
				if (!quest.Enabled)
				{
					continue;
				}

				if (!quest.Validate())
				{
					continue;
				}

				try
				{
					// Dictionary.Add throws on a repeated name, so the first quest with that name
					// is kept and later ones are only logged.
					_database.Add(quest.QuestName, quest);
				}
				catch
				{
					Debug.LogError("Duplicated quest found in database: " + quest.QuestName);
				}
			}
		}
	}

	public Dictionary<string, Quest> Database
	{
		get
		{
			return _database;
		}
	}

	public Quest this[string name]
	{
		get
		{
			Quest quest;
			if (_database.TryGetValue(name, out quest))
			{
				return quest;
			}

			return null;
		}
	}
}
