using UnityEngine;

[AddComponentMenu("UIHandlers/Participant List Item")]
public class ParticipantListItemHandler : MonoBehaviour
{
	public Transform _imageSpritePos;
	public SpriteText _actName;
	public SpriteText _cost;
	public SpriteText _rewardCoins;
	public SpriteText _duration;
	public SpriteText _rewardXp;
	public SpriteText _numberParticipantsAvailable;
	public Transform _participantsAvailable;
	public Transform _participantsUnavailable;
	public Transform _lockedInfo;
	public UIButton _button;

	#region Public Properties
	
	/** This script holds the reference to the recipe button */
	public UIButton Button
	{
		get { return _button; }
	}

	/** Hold the reference to the locked item background */
	public Transform LockedInfo
	{
		get { return _lockedInfo; }
	}

	/** This script holds the reference to the recipe name */
	public SpriteText ActName
	{
		get { return _actName; }
	}

	/** Holds the reference to the Name Banner sprite position*/
	public Transform ImageSpritePos
	{
		get { return _imageSpritePos; }
	}

	/** This script hold the reference to the cost label */
	public SpriteText Cost
	{
		get { return _cost; }
	}

	/** This script hold the reference to the reward gold coins label */
	public SpriteText RewardCoins
	{
		get { return _rewardCoins; }
	}

	/** This script hold the reference to the duration time label */
	public SpriteText Duration
	{
		get { return _duration; }
	}

	/** This script hold the reference to the reward xp label */
	public SpriteText RewardXp
	{
		get { return _rewardXp; }
	}

	/** This script hold the reference to the total of participants available label */
	public SpriteText NumberParticipantsAvailable
	{
		get { return _numberParticipantsAvailable; }
	}

	/** This script holds the reference to participants available background */
	public Transform ParticipantsAvailable
	{
		get { return _participantsAvailable; }
	}

	/** This script holds the reference to participants unavailable background */
	public Transform ParticipantsUnavailable
	{
		get { return _participantsUnavailable; }
	}	
	#endregion
}
