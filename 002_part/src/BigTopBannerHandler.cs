/*
 * Holds the parts of a show banner in one component. These are the accelerate controls, the close,
 * perform and buy-tickets buttons, the show info labels, the attractions panel and list, and the
 * participant slot handlers. Other code reads them through the properties. The component runs no
 * logic of its own and only keeps the inspector-assigned references together.
 */
using UnityEngine;

[AddComponentMenu("UIHandlers/Big Top Banner")]
public class BigTopBannerHandler : MonoBehaviour
{
	public UIButton _accelerateButton;
	public UIButton[] _accelerateButtons;
	public SpriteText _accelerateCostText;
	public UIButton _closeButton;
	public UIButton _performShowButton;
	public UIButton _buyTicketsButton;
	public Transform _infoShowBase;
	public Transform _infoShow;
	public SpriteText _lineUpText;
	public SpriteText _costText;
	public SpriteText _rewardCoinsText;
	public SpriteText _rewardXpText;
	public SpriteText _durationText;
	public UIPanelBase _attractionsPanel;
	public UIButton _closeAttractionsButton;
	public UIScrollList _attractionList;
	/// <summary>
	/// The handlers for each participant slot, filled in the inspector. The number of elements sets
	/// how many slots the banner can show.
	/// </summary>
	public ParticipantSlotHandler[] _participantSlots;	
	
	#region Public Properties
	
	public UIButton AccelerateButton
	{
		get { return _accelerateButton; }
	}

	public UIButton[] AccelerateButtons
	{
		get { return _accelerateButtons; }
	}

	public SpriteText AccelerateCostText
	{
		get { return _accelerateCostText; }
	}

	public UIScrollList AttractionList
	{
		get { return _attractionList; }
	}

	public UIPanelBase AttractionsPanel
	{
		get { return _attractionsPanel; }
	}

	public UIButton CloseAttractionsButton
	{
		get { return _closeAttractionsButton; }
	}

	public UIButton CloseButton
	{
		get { return _closeButton; }
	}

	public SpriteText CostText
	{
		get { return _costText; }
	}

	public SpriteText DurationText
	{
		get { return _durationText; }
	}

	public Transform InfoShow
	{
		get { return _infoShow; }
	}

	public Transform InfoShowBase
	{
		get { return _infoShowBase; }
	}

	public SpriteText LineUpText
	{
		get { return _lineUpText; }
	}

	public ParticipantSlotHandler[] ParticipantSlots
	{
		get { return _participantSlots; }
	}

	public UIButton PerformShowButton
	{
		get { return _performShowButton; }
	}
    
    public UIButton BuyTicketsButton
	{
		get { return _buyTicketsButton; }
	}
	
	public SpriteText RewardCoinsText
	{
		get { return _rewardCoinsText; }
		// Unlike the other properties, the two reward labels have setters, so outside code can
		// swap which text objects the banner uses.
		set { _rewardCoinsText = value;}
	}

	public SpriteText RewardXpText
	{
		get { return _rewardXpText; }
		set { _rewardXpText = value; }
	}
	#endregion
}
