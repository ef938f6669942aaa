/*
 * Drives a message bar whose button toggles it open and closed. Start finds the eight panels, the
 * icon and the text under ButtonMessage, and points the button at ShowMessageBar by method name.
 * Each show or hide swaps that name to the opposite method, so the one button alternates. The
 * button stays disabled while the panels animate, and the transition delegate on the side panel
 * re-enables it. With the timer on, an open bar hides itself after _timeToDismiss seconds.
 */
using UnityEngine;

public class MessageBarBehavior : MonoBehaviour
{
	private UIButton _messageBtn;
	private PackedUISprite _messageIcon;
	private SpriteText _message;
	private float _timeElapsed;
	private bool _isShowingMessage;

    public bool _enableTimerToDismiss = true;
    public float _timeToDismiss = 5f;

	/// <summary>
	/// Slots 0 to 6 hold MenuBase1 to MenuBase7; slot 7 holds MenuSide.
	/// </summary>
	private UIPanel[] _messageBars = new UIPanel[8];
	
	private void Start()
	{
		for(int index = 0; index < 7; ++index)
		{
			_messageBars[index] = gameObject.transform.FindChild("ButtonMessage/MenuBase" + (index+1)).gameObject.GetComponent<UIPanel>();
		}
		
		_messageBars[7] = gameObject.transform.FindChild("ButtonMessage/MenuSide").gameObject.GetComponent<UIPanel>();
		
		_messageBtn = gameObject.transform.FindChild("ButtonMessage").gameObject.GetComponent<UIButton>();
		if (_messageBtn == null)
		{
			Debug.Log("Button is null");
		}
		
		_messageIcon = gameObject.transform.FindChild("ButtonMessage/Icon").gameObject.GetComponent<PackedUISprite>();
		_message = gameObject.transform.FindChild("ButtonMessage/Message").gameObject.GetComponent<SpriteText>();
		
		_messageBtn.scriptWithMethodToInvoke = this;
		_messageBtn.methodToInvoke = "ShowMessageBar";
	}
	
	private void Update()
	{
        if (_enableTimerToDismiss)
        {
            // Checked before time is added, so the bar hides on the first frame after the elapsed
            // time exceeds the limit.
            if (_timeElapsed > _timeToDismiss && _isShowingMessage)
            {
                HideMessageBar();
            }

            if (_isShowingMessage)
            {
                _timeElapsed += Time.deltaTime;
            }
        }
	}
	
	private void ShowMessageBar()
	{
		_messageBtn.methodToInvoke = "HideMessageBar";
		_messageBtn.controlIsEnabled = false;
		
		// Only the side panel's transition re-enables the button.
		_messageBars[7].AddTempTransitionDelegate(OnPanelDelegate);
		
		for(int index = 0; index < 8; ++index)
		{
			_messageBars[index].BringIn();
		}
		
		_messageIcon.SetCurFrame(0);
		_message.gameObject.GetComponent<UIPanel>().BringIn();
		
		_isShowingMessage = true;
		_timeElapsed = 0;
	}
	
	private void HideMessageBar()
	{
		_messageBtn.methodToInvoke = "ShowMessageBar";
		_messageBtn.controlIsEnabled = false;
		
		_messageBars[7].AddTempTransitionDelegate(OnPanelDelegate);
		
		for(int index = 0; index < 8; ++index)
		{
			_messageBars[index].Dismiss();
		}
		
		UVAnimation ani = _messageIcon.GetCurAnim();
		if (ani != null && ani.GetFrameCount() > 0)
		{
			// Open uses frame 0 and closed uses frame 1; frame 1 is set only when the current
			// animation has frames.
			_messageIcon.SetCurFrame(1);
		}
		
		_message.gameObject.GetComponent<UIPanel>().Dismiss();		
		
		_isShowingMessage = false;
	}

    public void ShowMessage()
    {
        ShowMessageBar();
    }

    public void HideMessage()
    {
        // Unlike ShowMessage, this does nothing when the bar is already closed.
        if (_isShowingMessage)
        {
            HideMessageBar();
        }
    }

	public void SetMessageText(string text)
	{
		_message.Text = text;
	}
	
	private void OnPanelDelegate(UIPanelBase panel, EZTransition trans) 
	{
		_messageBtn.controlIsEnabled = true;
	}
}
