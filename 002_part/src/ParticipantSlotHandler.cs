using UnityEngine;

[AddComponentMenu("UIHandlers/Participant Slot")]
public class ParticipantSlotHandler : MonoBehaviour
{
	public Transform _lockedInfo;    
	public SpriteText _nameText;
	public SpriteText _rewardCoinsText;
	public SpriteText _rewardXpText;
	public SpriteText _timeLeftText;
	public SpriteText _percentText;
	public Transform _imageSpritePos;
	public Transform _showLights;
	public Transform _infoParticipants;
	public Transform _nameBanner;
	public Transform _idleInfo;
	public Transform _activeInfo;
	public Transform _unavailableInfo;

	public UIProgressBar _progressBar;
	
	#region Public Properties
	
	/** This script holds the reference to UI Progress Bar */
	public UIProgressBar ProgressBar
	{
		get { return _progressBar; }
	}

	/** This property holds the reference to the active participant info displayed over the performer's head*/
	public Transform ActiveInfo
	{
		get { return _activeInfo; }
	}

	/** This property holds the reference to the idle participant info displayed over the performer's head*/
	public Transform IdleInfo
	{
		get { return _idleInfo; }
	}

	/** This property holds the reference to the unavailable participant info displayed over the performer's head*/
	public Transform UnavailableInfo
	{
		get { return _unavailableInfo; }
	}

	/** Holds the reference to the performer sprite position*/
	public Transform ImageSpritePos
	{
		get { return _imageSpritePos; }
	}

	/** This script holds the reference to participants info */
	public Transform InfoParticipants
	{
		get { return _infoParticipants; }
	}

	/** Holds the reference to the Name Banner sprite position */
	public Transform NameBanner
	{
		get { return _nameBanner; }
	}

	/** Holds the reference to the show lights sprite position */
	public Transform ShowLights
	{
		get { return _showLights; }
	}

	/** Holds the reference to the locked participant image */
	public Transform LockedInfo
	{
		get { return _lockedInfo; }
	}

	/** Holds the reference to the participant name */
	public SpriteText NameText
	{
		get { return _nameText; }
	}

	/** Holds the reference to the Reward Coin Amount */
	public SpriteText RewardCoinsText
	{
		get { return _rewardCoinsText; }
	}

	/** Holds the reference to the Reward XP Amount */
	public SpriteText RewardXpText
	{
		get { return _rewardXpText; }
	}

	/** Holds the reference to the Time Left */
	public SpriteText TimeLeftText
	{
		get { return _timeLeftText; }
	}

	/** Holds the reference to the Percent Text Label */
	public SpriteText PercentText
	{
		get { return _percentText; }
	}
	
	#endregion
}
