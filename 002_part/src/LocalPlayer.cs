/*
 * Holds the local player's economy and progression state on top of Player: currencies, worker
 * counts, reference-counted tags, friends, an inventory, level-ups and a daily bonus streak.
 * Purchases go through CheckRequirements and CheckCost, then ApplyCost deducts currency and
 * AddItem updates workers, tags and the inventory. Selling runs the reverse through RemoveItem and
 * RevertCost. Level and daily bonus rewards go through ApplyReward, which caps experience, and XP
 * changes run CheckLevel, which may raise the level and fire LevelUp. Most mutations call
 * OnChanged, and multi-step updates are bracketed by BeginUpdate/EndUpdate; Save and Load use the
 * same keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocalPlayer : Player
{
    public LocalPlayer(PlayerData data)
    {
        _data = data;
        // Inventory changes are re-raised as this player's own change notification through
        // OnChildChanged, so listeners only need to watch the player.
        _inventory.Changed += OnChildChanged;
    }

    public PlayerData Data
    {
        get { return _data; }
    }

    public Inventory Inventory
    {
        get { return _inventory; }
    }

    /// <summary>
    /// Currency and worker setters store the value as given and then call OnChanged; callers such
    /// as ApplyCost check affordability before subtracting.
    /// </summary>
    public int HardCurrency
    {
        get { return _hardCurrency; }
        set
        {
            _hardCurrency = value;
            OnChanged();
        }
    }

    public int SoftCurrency
    {
        get { return _softCurrency; }
        set
        {
            _softCurrency = value;
            OnChanged();
        }
    }
    
    public int NumberOfWorkers
    {
        get{ return _numberOfWorkers; }
        set
        {
            _numberOfWorkers = value;
            OnChanged();
        }
    }
    
    public int NumberOfActiveWorkers
    {
        get{ return _numberOfActiveWorkers; }
        set
        {
            _numberOfActiveWorkers = value;
            OnChanged();
        }
    }

    /// <summary>
    /// Derived rather than stored: 5 workers with 3 active gives 2 idle. CheckRequirements compares
    /// an item's worker requirement against this value.
    /// </summary>
    public int NumberOfIdleWorkers
    {
        get{ return _numberOfWorkers - _numberOfActiveWorkers; }
    }
    

    public int XpToLevelUp
    {
        // The index is clamped to the last entry, so at the top level this returns the final
        // level's RequiredXp instead of reading past the array; with 10 levels and level 9, the
        // index is min(10, 9) = 9.
        get { return _data.Levels[Mathf.Min(_level + 1, _data.Levels.Length - 1)].RequiredXp; }
    }
    
    public List<Player> Friends
    {
        get { return _friends; }
    }

    public HashSet<string> TagSet
    {
        // Builds a new set from the tag keys, so callers can change it without touching the
        // player; Tags below exposes the live key collection instead.
        get { return new HashSet<string>(_tags.Keys); }
    }

    public ICollection<string> Tags
    {
        get { return _tags.Keys; }
    }

    /// <summary>
    /// Adds each tag in turn; the returned flag is whatever the final AddTag call reported.
    /// </summary>
    public bool AddTags(string[] tags)
    {
        bool added = false;
        foreach (string tag in tags)
        {
            added = AddTag(tag);
        }
        
        return added;
    }
    
    /// <summary>
    /// Tags are reference counted: each add increments the count, and OnChanged fires only when the
    /// tag was absent before. Adding "x" twice leaves a count of 2 and returns true, then false.
    /// </summary>
    public bool AddTag(string tag)
    {
        int count = 0;
        bool added = !_tags.TryGetValue(tag, out count);
        _tags[tag] = count + 1;
        if(added) OnChanged();
        return added;
    }

    public bool RemoveTags(string[] tags)
    {
        bool removed = false;
        foreach (string tag in tags)
        {
            removed = RemoveTag(tag);
        }
        return removed;
    }

    /// <summary>
    /// Decrements the count and removes the tag only when it reaches zero, returning true and
    /// raising OnChanged only in that case. With a count of 2, one call leaves 1 and returns false;
    /// an absent tag also returns false.
    /// </summary>
    public bool RemoveTag(string tag)
    {
        int count;
        if(_tags.TryGetValue(tag, out count))
        {
            count--;
            if(count <= 0)
            {
                _tags.Remove(tag);
                OnChanged();
                return true;
            }
            _tags[tag] = count;
        }
        return false;
    }

    /// <summary>
    /// Returns the current reference count, or 0 for a tag the player does not have.
    /// </summary>
    public int GetTagValue(string tag)
    {
        int count = 0;
        _tags.TryGetValue(tag, out count);
        return count;
    }
    
    /// <summary>
    /// Grants the daily bonus for the given time. A combo of -1 marks a player never checked: the
    /// first call only starts the clock and grants nothing.
    /// </summary>
    public bool CheckDailyBonus(DateTime now)
    {
        if(_dailyBonusCombo == -1)
        {
            _lastDailyBonusTime = now;
            _dailyBonusCombo = 0;
            return false;
        }
        
        TimeSpan dif = now - _lastDailyBonusTime;
        
        // A gap over two days breaks the streak, so the reward below comes from index 0. Between
        // one and two days the streak continues; one day or less grants nothing and leaves the
        // timestamp unchanged.
        if(dif > TimeSpan.FromDays(2))
        {
            _dailyBonusCombo = 0;
        }
        
        if(dif > TimeSpan.FromDays(1))
        {
            ApplyReward(_data.DailyBonus[_dailyBonusCombo].Reward);
            OnDailyBonus(_dailyBonusCombo);

            // Reports the combo index that was just rewarded, before it is incremented; the player
            // ID falls back to "0" when no GServeManager instance exists.
            string[] keys = new string[]{"PlayerID", "ConsecutiveDays"};
            string[] values = new string[2];

            if (GServeManager.Instance != null)
            {
                values[0] = GServeManager.Instance.LocalUser.GetClientID().ToString();
            }
            else
            {
                values[0] = "0";
            }
            values[1] = _dailyBonusCombo.ToString();
            GameAnalytics.LogEvent("DAILY_BONUS", keys, values, 2, false);

            // The combo advances and then sticks at the last DailyBonus entry: with 7 entries, a
            // combo of 6 stays 6, so long streaks keep receiving the final reward.
            _dailyBonusCombo++;
            if(_dailyBonusCombo > _data.DailyBonus.Length - 1) _dailyBonusCombo = _data.DailyBonus.Length - 1;
            
            // Setting the timestamp to now means the next bonus needs another full day from this
            // claim.
            _lastDailyBonusTime = now;
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Returns the boundary after which CheckDailyBonus will grant again: one day after the last
    /// claim.
    /// </summary>
    public DateTime DailyBonusTime(DateTime now)
    {
        return _lastDailyBonusTime + TimeSpan.FromDays(1);
    }
    
    /// <summary>
    /// Carries the level change, the summed reward of every level crossed and the list of unlocked
    /// items to LevelUp handlers.
    /// </summary>
    public class LevelUpEventArgs : EventArgs
    {
        public LevelUpEventArgs(int oldLevel, int newLevel, Reward reward, List<ItemData> unlockedItemsList)
        {
            OldLevel = oldLevel;
            NewLevel = newLevel;
            Reward = reward;
            UnlockedItemsList = unlockedItemsList;
        }

        public int OldLevel { get; private set; }

        public int NewLevel { get; private set; }

        public Reward Reward { get; private set; }
        
        public List<ItemData> UnlockedItemsList {get; private set;}
    }

    /// <summary>
    /// Combo is the DailyBonus index that was just rewarded.
    /// </summary>
    public class DailyBonusEventArgs : EventArgs
    {
        public DailyBonusEventArgs(int combo)
        {
            Combo = combo;
        }

        public int Combo { get; private set; }
    }

    /// <summary>
    /// The level check runs first, so the queued CUR_LEVEL value reflects any level gained from
    /// this XP change; the three queued replace events record the current level, experience and
    /// game time.
    /// </summary>
    protected override void OnXpChanged()
    {
        CheckLevel();

        string[] keys2 = new string[]{"Level"};
        string[] values2 = new string[]{Level.ToString()};
        GameAnalytics.QueueReplaceLogEvent("CUR_LEVEL", keys2, values2, 1);

        string[] keys3 = new string[]{"Experience"};
        string[] values3 = new string[]{Xp.ToString()};
        GameAnalytics.QueueReplaceLogEvent("CUR_EXPERIENCE", keys3, values3, 1);

        
        string[] keys4 = new string[]{"Time"};
        string[] values4 = new string[]{GameManager.Instance.CurrentTime.ToShortTimeString()};
        GameAnalytics.QueueReplaceLogEvent("CUR_TIME", keys4, values4, 1);
    }

    private void CheckLevel()
    {
        // Nothing to do once the player is on the last level.
        if(_level >= _data.Levels.Length - 1) return;

        Reward reward = new Reward(false);

        int nextLevel = _level;
        // Walks forward through every level whose RequiredXp the current XP meets, summing
        // rewards, so one large XP gain can cross several levels. At level 2 with 1200 XP, where
        // level 3 needs 1000 and level 4 needs 1500, the loop stops at 3 and carries level 3's
        // reward.
        while(nextLevel + 1 < _data.Levels.Length && _xp >= _data.Levels[nextLevel + 1].RequiredXp)
        {
            nextLevel++;
            reward += _data.Levels[nextLevel].Reward;
        }

        if(nextLevel > _level)
        {
            int oldLevel = _level;
            // The old level is captured first for the event, and Level is set before ApplyReward
            // so the reward lands after the level change.
            Level = nextLevel;
            ApplyReward(reward);

            OnLevelUp(oldLevel, nextLevel, reward, OnLevelUpCheckForUnlockedItems(Level));
        }
    }

    /// <summary>
    /// Collects items whose requirements the player now meets and whose minimum level equals the
    /// current level. Every matching non-decoration item is added; only the first matching
    /// decoration is kept, and it is appended at the end.
    /// </summary>
    protected List<ItemData> OnLevelUpCheckForUnlockedItems(int levelReached)
    {
        Debug.Log("Player::OnLevelUpCheckForUnlockedItems - Level " + Level);
        List<ItemData> resultingList = new List<ItemData>();

        ItemData decorationItem = null;
        foreach (ItemData item in GameManager.Instance.ItemDatabase)
        {
            if (GameManager.Instance.LocalPlayer.CheckRequirements(item.Requirements) == Requirements.CheckResult.Success
                && item.Requirements.MinimumLevel == Level)
            {
                Debug.Log("Player::OnLevelUpCheckForUnlockedItems - Item name: " + item.Text);
                Debug.Log("Player::OnLevelUpCheckForUnlockedItems - Item category: " + item.Category);
                if (item.Category != "Decorations")
                {
                    resultingList.Add(item);
                }
                else if (decorationItem == null)
                {
                    decorationItem = item;
                }
            }
        }

        if (decorationItem != null)
        {
            resultingList.Add(decorationItem);
        }
        
        return resultingList;
    }

    /// <summary>
    /// LevelUp and DailyBonus are public delegate fields, so each raiser checks for null before
    /// invoking.
    /// </summary>
    protected void OnLevelUp(int oldLevel, int newLevel, Reward reward, List<ItemData> unlockedItemsList)
    {
        if(LevelUp != null)
        {
            LevelUp(this, new LevelUpEventArgs(oldLevel, newLevel, reward, unlockedItemsList));
        }
    }

    protected void OnDailyBonus(int combo)
    {
        if(DailyBonus != null)
        {
            DailyBonus(this, new DailyBonusEventArgs(combo));
        }
    }

    /// <summary>
    /// Starts at Success and ORs in a flag for each failed check, so one call can report several
    /// failures; callers treat anything other than Success as failure.
    /// </summary>
    public Requirements.CheckResult CheckRequirements(Requirements req)
    {
        Requirements.CheckResult result = Requirements.CheckResult.Success;

        if(req.MinimumLevel > Level)
            result |= Requirements.CheckResult.FailedMinimumLevel;

        if(req.NumberOfFriends > Friends.Count)
            result |= Requirements.CheckResult.FailedNumberOfFriends;

        // Worker requirements are measured against idle workers, because AddItem marks an item's
        // required workers as active.
        if(req.NumberOfWorkers > NumberOfIdleWorkers)
            result |= Requirements.CheckResult.FailedNumberOfWorkers;

        // Tag checks use key presence only, not counts: every required tag must be present and
        // none of the excluded ones.
        HashSet<string> tags = new HashSet<string>(_tags.Keys);

        if(tags.IsSupersetOf(req.RequiredTags) == false)
            result |= Requirements.CheckResult.FailedRequiredTags;

        if(tags.Overlaps(req.ExcludedTags))
            result |= Requirements.CheckResult.FailedExcludedTags;

        return result;
    }

    /// <summary>
    /// Each shortfall ORs its own flag and queues an analytics event, so failing both currencies
    /// queues the event twice.
    /// </summary>
    public Cost.CheckResult CheckCost(Cost cost)
    {
        Cost.CheckResult result = Cost.CheckResult.Success;
        if(cost.HardCurrency > HardCurrency)
        {
            GameAnalytics.QueueLogEvent("INSUFFICIENT_FUNDS_BUY_OPTION");
            result |= Cost.CheckResult.FailedHardCurrency;
        }
        if(cost.SoftCurrency > SoftCurrency)
        {
            GameAnalytics.QueueLogEvent("INSUFFICIENT_FUNDS_BUY_OPTION");
            result |= Cost.CheckResult.FailedSoftCurrency;
        }

        return result;
    }

    public bool ApplyCost(Cost cost)
    {
        // Deducts only when both currencies are affordable; otherwise returns false and changes
        // nothing.
        if(CheckCost(cost) != Cost.CheckResult.Success) return false;

        BeginUpdate();
        
        HardCurrency -= cost.HardCurrency;
        SoftCurrency -= cost.SoftCurrency;

        // Hard currency spend is queued both as a summed event and as a current-balance replace;
        // soft currency only records the new balance.
        if (cost.HardCurrency > 0)
        {
            string[] keys = new string[]{"HardCurrency"};
            string[] values = new string[]{cost.HardCurrency.ToString()};
            GameAnalytics.QueueSumValuesLogEvent("SPENT_HARD_CURRENCY", keys, values, 1);

            string[] keys2 = new string[]{"HardCurrency"};
            string[] values2 = new string[]{HardCurrency.ToString()};
            GameAnalytics.QueueReplaceLogEvent("CUR_HARDCURRENCY", keys2, values2, 1);
        }

        if (cost.SoftCurrency > 0)
        {
            string[] keys = new string[]{"SoftCurrency"};
            string[] values = new string[]{SoftCurrency.ToString()};
            GameAnalytics.QueueReplaceLogEvent("CUR_SOFTCURRENCY", keys, values, 1);
        }

        string[] keys4 = new string[]{"Time"};
        string[] values4 = new string[]{GameManager.Instance.CurrentTime.ToShortTimeString()};
        GameAnalytics.QueueReplaceLogEvent("CUR_TIME", keys4, values4, 1);
        
        EndUpdate();
        
        return true;
    }
    
    /// <summary>
    /// Adds the cost back with no affordability check and always returns true; RemoveItem uses it
    /// to pay out an item's sell value.
    /// </summary>
    public bool RevertCost(Cost cost)
    {
        BeginUpdate();

        HardCurrency += cost.HardCurrency;
        SoftCurrency += cost.SoftCurrency;

        if (cost.HardCurrency > 0)
        {
            string[] keys = new string[]{"HardCurrency"};
            string[] values = new string[]{cost.HardCurrency.ToString()};
            GameAnalytics.QueueSumValuesLogEvent("RECEIVED_HARD_CURRENCY", keys, values, 1);

            string[] keys2 = new string[]{"HardCurrency"};
            string[] values2 = new string[]{HardCurrency.ToString()};
            GameAnalytics.QueueReplaceLogEvent("CUR_HARDCURRENCY", keys2, values2, 1);
        }
        
        if (cost.SoftCurrency > 0)
        {
            string[] keys = new string[]{"SoftCurrency"};
            string[] values = new string[]{SoftCurrency.ToString()};
            GameAnalytics.QueueReplaceLogEvent("CUR_SOFTCURRENCY", keys, values, 1);
        }

        string[] keys4 = new string[]{"Time"};
        string[] values4 = new string[]{GameManager.Instance.CurrentTime.ToShortTimeString()};
        GameAnalytics.QueueReplaceLogEvent("CUR_TIME", keys4, values4, 1);

        EndUpdate();
        
        return true;
    }

    public void ApplyReward(Reward reward)
    {
        BeginUpdate();

        // Don't let player go beyond max level
        if(reward.Xp + Xp > _data.Levels[_data.Levels.Length - 1].RequiredXp)
        {
            // If the last level needs 5000 XP and the player has 4900, a 300 XP reward sets Xp to
            // exactly 5000 rather than 5200.
            Xp = _data.Levels[_data.Levels.Length - 1].RequiredXp;
        }
        else
        {
            Xp += reward.Xp;
        }

        // Currencies and fame are added without any cap.
        SoftCurrency += reward.SoftCurrency;
        HardCurrency += reward.HardCurrency;
        Fame += reward.Fame;

        if (reward.HardCurrency > 0)
        {
            string[] keys = new string[]{"HardCurrency"};
            string[] values = new string[]{reward.HardCurrency.ToString()};

            GameAnalytics.QueueSumValuesLogEvent("RECEIVED_HARD_CURRENCY", keys, values, 1);

            string[] keys2 = new string[]{"HardCurrency"};
            string[] values2 = new string[]{HardCurrency.ToString()};
            GameAnalytics.QueueReplaceLogEvent("CUR_HARDCURRENCY", keys2, values2, 1);
        }
        
        if (reward.SoftCurrency > 0)
        {
            string[] keys = new string[]{"SoftCurrency"};
            string[] values = new string[]{SoftCurrency.ToString()};
            GameAnalytics.QueueReplaceLogEvent("CUR_SOFTCURRENCY", keys, values, 1);
        }

        // Level and experience snapshots are queued only when the reward carried XP.
        if (reward.Xp > 0)
        {
            string[] keys = new string[]{"Level"};
            string[] values = new string[]{Level.ToString()};

            GameAnalytics.QueueReplaceLogEvent("CUR_LEVEL", keys, values, 1);

            string[] keys2 = new string[]{"Experience"};
            string[] values2 = new string[]{Xp.ToString()};

            GameAnalytics.QueueReplaceLogEvent("CUR_EXPERIENCE", keys2, values2, 1);
        }

        string[] keys3 = new string[]{"Time"};
        string[] values3 = new string[]{GameManager.Instance.CurrentTime.ToShortTimeString()};
        GameAnalytics.QueueReplaceLogEvent("CUR_TIME", keys3, values3, 1);

        EndUpdate();
    }
    
    /// <summary>
    /// Runs the same checks as BuyItem without spending anything.
    /// </summary>
    public bool CanBuyItem(ItemData itemData)
    {
        if(CheckRequirements(itemData.Requirements) != Requirements.CheckResult.Success) return false;
        
        if(CheckCost(itemData.Cost) != Cost.CheckResult.Success) return false;
        
        return true;
    }
    
    public bool CanBuyItem(ItemData itemData, Cost extraCost)
    {
        if(CheckRequirements(itemData.Requirements) != Requirements.CheckResult.Success) return false;
        
        // Builds a separate Cost holding the item price plus the extra, so the item's own Cost is
        // not modified: a price of 100 soft plus an extra 20 soft is checked as 120.
        Cost extendedCost = new Cost(false);
        extendedCost.SoftCurrency = itemData.Cost.SoftCurrency;
        extendedCost.HardCurrency = itemData.Cost.HardCurrency;
        
        extendedCost.SoftCurrency += extraCost.SoftCurrency;
        extendedCost.HardCurrency += extraCost.HardCurrency;
        
        if(CheckCost(extendedCost) != Cost.CheckResult.Success) return false;
        
        return true;
    }
    
    public bool BuyItem(ItemData itemData)
    {
        if(CheckRequirements(itemData.Requirements) != Requirements.CheckResult.Success) return false;
        
        // ApplyCost re-checks affordability before deducting, and the item is added only after
        // payment succeeds.
        if(ApplyCost(itemData.Cost) == false) return false;
        
        AddItem(itemData);
        // The quest event is skipped when no QuestManager instance exists.
        if (QuestManager.Instance != null)
            QuestManager.Instance.SendQuestEvent(QuestType.QuestShop, itemData.Name);
        
        return true;
    }
    
    public bool BuyItem(ItemData itemData, Cost extraCost)
    {
        if(CheckRequirements(itemData.Requirements) != Requirements.CheckResult.Success) return false;
        
        // Combines price and extra cost the same way as CanBuyItem and charges the total in one
        // ApplyCost call.
        Cost extendedCost = new Cost(false);
        extendedCost.SoftCurrency = itemData.Cost.SoftCurrency;
        extendedCost.HardCurrency = itemData.Cost.HardCurrency;
        
        extendedCost.SoftCurrency += extraCost.SoftCurrency;
        extendedCost.HardCurrency += extraCost.HardCurrency;
        
        if(ApplyCost(extendedCost) == false) return false;
        
        AddItem(itemData);
        if (QuestManager.Instance != null)
            QuestManager.Instance.SendQuestEvent(QuestType.QuestShop, itemData.Name);
        
        return true;
    }
    
    /// <summary>
    /// Sellable only when the item is not flagged CantBeSold and at least one copy is in the
    /// inventory.
    /// </summary>
    public bool CanSellItem(ItemData itemData)
    {
        if(itemData.CantBeSold) return false;
        
        if(!_inventory.Has(itemData)) return false;
        
        return true;
    }
    
    public bool SellItem(ItemData itemData)
    {
        if(itemData.CantBeSold) return false;
        
        if(!_inventory.Has(itemData)) return false;
        
        // RemoveItem handles the refund and the worker and tag changes; this method grants no
        // currency itself.
        RemoveItem(itemData);
        return true;
    }

    /// <summary>
    /// Adds the item's granted workers, marks its required workers as active, applies its tags
    /// (incrementing their counts) and adds one copy to the inventory.
    /// </summary>
    public void AddItem(ItemData itemData)
    {
        NumberOfWorkers += itemData.AddWorkers;
        NumberOfActiveWorkers += itemData.Requirements.NumberOfWorkers;
        AddTags(itemData.ApplyTags);
        
        _inventory.Add(itemData, 1);
    }

    /// <summary>
    /// Mirrors AddItem and also pays out SellCost through RevertCost; the tags removed are the
    /// item's RemoveTags list, which need not match the ApplyTags it added.
    /// </summary>
    public void RemoveItem(ItemData itemData)
    {        
        NumberOfWorkers -= itemData.AddWorkers;
        NumberOfActiveWorkers -= itemData.Requirements.NumberOfWorkers;
        RevertCost(itemData.SellCost);
        RemoveTags(itemData.RemoveTags);
        
        _inventory.Remove(itemData, 1);
    }

    /// <summary>
    /// Writes the backing fields under fixed keys that Load reads back. Each friend is saved as a
    /// nested object through its own Save, and tags are stored as Name/Count pairs so their
    /// reference counts survive.
    /// </summary>
    public override void Save(SaveObject saveObject, SaveDocument document)
    {
        base.Save(saveObject, document);

        saveObject["SoftCurrency"] = _softCurrency;
        saveObject["HardCurrency"] = _hardCurrency;
        saveObject["NumberOfWorkers"] = _numberOfWorkers;
        saveObject["NumberOfActiveWorkers"] = _numberOfActiveWorkers;
        
        SaveArray friendsArray = new SaveArray();
        foreach(Player friend in _friends)
        {
            SaveObject friendObject = new SaveObject();
            friend.Save(friendObject, document);
            friendsArray.Add(friendObject);
        }
        saveObject["Friends"] = friendsArray;
        
        SaveArray tagsArray = new SaveArray();
        foreach(KeyValuePair<string, int> tagPair in _tags)
        {
            SaveObject tagObject = new SaveObject();
            tagObject["Name"] = tagPair.Key;
            tagObject["Count"] = tagPair.Value;
            tagsArray.Add(tagObject);
        }
        saveObject["Tags"] = tagsArray;

        saveObject["LastDailyBonusTime"] = SaveUtils.SaveDateTime(_lastDailyBonusTime);
        // The combo is saved as is, so a -1 sentinel persists and the next CheckDailyBonus still
        // treats the player as new.
        saveObject["DailyBonusCombo"] = _dailyBonusCombo;

        SaveObject inventoryObject = new SaveObject();
        _inventory.Save(inventoryObject, document);
        saveObject["Inventory"] = inventoryObject;
    }

    public override void Load(SaveObject saveObject, SaveDocument document)
    {
        // Wrapped in BeginUpdate/EndUpdate and assigning backing fields directly, so the property
        // setters' OnChanged calls are bypassed while loading.
        BeginUpdate();

        base.Load(saveObject, document);

        _softCurrency = (int)saveObject["SoftCurrency"];
        _hardCurrency = (int)saveObject["HardCurrency"];
        _numberOfWorkers = (int)saveObject["NumberOfWorkers"];
        _numberOfActiveWorkers = (int)saveObject["NumberOfActiveWorkers"];

        // Lists are cleared before refilling, so loading into an existing player replaces rather
        // than appends. Friends are rebuilt as plain Player instances.
        _friends.Clear();
        SaveArray friendsArray = saveObject["Friends"] as SaveArray;
        foreach(SaveObject friendObject in friendsArray)
        {
            Player friend = new Player();
            friend.Load(friendObject, document);
            _friends.Add(friend);
        }

        _tags.Clear();
        SaveArray tagsArray = saveObject["Tags"] as SaveArray;
        foreach(SaveObject tagObject in tagsArray)
        {
            // Uses Add rather than the indexer, so a duplicate tag name in the save throws.
            _tags.Add((string)tagObject["Name"], (int)tagObject["Count"]);
        }

        _lastDailyBonusTime = SaveUtils.LoadDateTime(saveObject["LastDailyBonusTime"]);
        _dailyBonusCombo = (int)saveObject["DailyBonusCombo"];

        SaveObject inventoryObject = saveObject["Inventory"] as SaveObject;
        _inventory.Load(inventoryObject, document);
        
        EndUpdate();
    }

    /// <summary>
    /// Forwards inventory change events as this player's own change notification.
    /// </summary>
    private void OnChildChanged(object sender, EventArgs e)
    {
        OnChanged();
    }

    /// <summary>
    /// -1 means the daily bonus was never checked; CheckDailyBonus sets it to 0 on first use, and
    /// Load overwrites it.
    /// </summary>
    private int _dailyBonusCombo = -1;

    private int _softCurrency;
    private int _hardCurrency;
    private int _numberOfWorkers;
    private int _numberOfActiveWorkers;

    public DateTime _lastDailyBonusTime;
    
    private PlayerData _data;

    /// <summary>
    /// Maps each tag to its reference count; a tag is present while its count is at least 1.
    /// </summary>
    private Dictionary<string, int> _tags = new Dictionary<string, int>();
    private List<Player> _friends = new List<Player>();
    private Inventory _inventory = new Inventory();
    
    public EventHandler<LevelUpEventArgs> LevelUp;
    public EventHandler<DailyBonusEventArgs> DailyBonus;
}
