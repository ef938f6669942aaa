using UnityEngine;

public class PlayerData : ScriptableObject
{
    [System.Serializable]
    public class LevelData
    {
        public int _requiredXp;
        public Reward _reward;

        public int RequiredXp
        {
            get
            {
                return _requiredXp;
            }
        }

        public Reward Reward
        {
            get
            {
                return _reward;
            }
        }
    }

    [System.Serializable]
    public class DailyBonusData
    {
        public Reward _reward;

        public Reward Reward
        {
            get
            {
                return _reward;
            }
        }
    }

    // Index n holds the experience needed for level n and the reward paid on reaching it.
    public LevelData[] _levels;
    // Index n holds the reward of the day with combo n.
    public DailyBonusData[] _dailyBonus;

    public PlayerData()
    {
    }

    public LevelData[] Levels
    {
        get
        {
            return _levels;
        }
    }

    public DailyBonusData[] DailyBonus
    {
        get
        {
            return _dailyBonus;
        }
    }
}
