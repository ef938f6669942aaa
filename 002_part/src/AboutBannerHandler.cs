/*
 * Runs a self-scrolling credits list for a popup. On the first Update, ShowTexts builds one list
 * item from _aboutTextItem, fills its "AboutText" child with _textLines one line per frame behind
 * a progress screen, then waits three seconds. After that, Update starts AnimateScroll once, and
 * it moves the list on every frame. Taps, moves or drags on the list or slider come in through
 * OnUserTap and pause the scrolling. A tap on the back button clears the list and closes the
 * popup.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("UIHandlers/About Banner")]
public class AboutBannerHandler : MonoBehaviour
{
	public GameObject _aboutTextItem;
	public UIScrollList _scrollList;
	public string[] _textLines;
	public UIButton _buttonBack;
	public UISlider _slider;
	
	/// <summary>
	/// These three flags order the work: _showingItems starts the build, _loadingItems holds back
	/// scrolling until the build ends, and _scrollingItems keeps AnimateScroll from being started
	/// twice.
	/// </summary>
	private bool _showingItems = false;
	private bool _loadingItems = false;
	private bool _scrollingItems = false;
	
	private float _scrollPos;
	private DateTime _lastTap;
	private TimeSpan _tapInterval;
	private bool _userTaped;
	
	private void Start()
	{
		_showingItems = false;
		_scrollPos = 0;
		_userTaped = false;
		// Auto-scrolling stays paused for 10 seconds after the last user input.
		_tapInterval = new TimeSpan(0, 0, 10);
		
		if (_buttonBack != null)
		{
			_buttonBack.AddInputDelegate(OnClose);
		}
		
		if (_scrollList != null)
		{
			_scrollList.AddInputDelegate(OnUserTap);
		}
		
		if (_slider != null)
		{
			_slider.AddInputDelegate(OnUserTap);
		}
	}
	
	private void Update()
	{
		if (!_showingItems)
		{
			_showingItems = true;
			_loadingItems = true;
			StartCoroutine(ShowTexts());
			
			// This is overwritten, because ShowTexts has already run to its first yield and set
			// _scrollPos to 0.
			_scrollPos = _scrollList.ScrollPosition;
		}
		else if (!_loadingItems)
		{
			if (!_scrollingItems)
			{
				_scrollingItems = true;
				
				StartCoroutine(AnimateScroll());
			}
		}
	}
	
	#region Coroutines
    
	private IEnumerator ShowTexts()
	{
        _scrollPos = 0f;
		_userTaped = false;
        if (_aboutTextItem != null)
        {
			ProgressControl.Instance.ShowProgressScreen("Loading About...");
			
            GameObject buttonAbout = Instantiate(_aboutTextItem) as GameObject;
            if (buttonAbout != null)
            {
                GameObject text = buttonAbout.transform.FindChild("AboutText").gameObject;
                if (text != null)
                {
                    SpriteText textAbout = text.GetComponent<SpriteText>();
					textAbout.text = string.Empty;
					// Lines are joined with single newlines, so {"A","B"} gives "A\nB", and the
					// first line gets no leading newline.
					foreach(string aboutText in _textLines)
                    {
                        if (textAbout.Text.Length == 0)
                        {
			                textAbout.Text = aboutText;
                        }
						else
						{
			                textAbout.Text += "\n" + aboutText;
						}
						
						// Adds one line per frame, so the progress screen can be drawn while long
						// text is built.
						yield return null;
                    }
					
					// Build Number added to last line from Resource Text
					textAbout.Text += "\n\n$Name:CIRCUS_20110922-1423_A-BR_v120a$";
                }
                
				_scrollList.AddItem(buttonAbout);
            }
			
			ProgressControl.Instance.HideProgressScreen();
        }
		
		// Scrolling stays held for three seconds after loading, because Update waits for
		// _loadingItems to clear.
		yield return new WaitForSeconds(3.0f);
		
		_loadingItems = false;
	}
	
	private IEnumerator AnimateScroll()
	{
		while (true)
		{
			if (_userTaped)
			{
				// Scrolling resumes only after 10 seconds pass with no new input, counted from
				// _lastTap, and it picks up from wherever the user left the list.
				if (_lastTap + _tapInterval < DateTime.UtcNow)
				{
					_userTaped = false;
                    _scrollPos = _scrollList.ScrollPosition;
				}
			}
			else
			{
				// A rate of 0.02 per second means a full pass from 0 to 1 takes about 50 seconds.
				_scrollPos += 0.02f * Time.deltaTime;
				if (_scrollPos > 1f)
				{
					// The scroller pauses for one second at the end and then jumps back to the
					// top.
					yield return new WaitForSeconds(1.0f);
					_scrollPos = 0f;
				}
				_scrollList.ScrollListTo(_scrollPos);
			}
			
			yield return null;
		}
	}
	
	#endregion
	
	private void OnDestroy()
	{
		if (_buttonBack != null)
		{
			_buttonBack.RemoveInputDelegate(OnClose);
		}
		
		if (_scrollList != null)
		{
			_scrollList.RemoveInputDelegate(OnUserTap);
		}
		
		if (_slider != null)
		{
			_slider.RemoveInputDelegate(OnUserTap);
		}
	}
	
	private void OnClose(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
			return;
        
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
			// Clearing this flag makes the next Update rebuild the list while this component is
			// still updating.
			_showingItems = false;
			
			_scrollList.ClearList(true);
			
            PopupManager.Instance.ClosePopup();
        }
	}
	
	private void OnUserTap(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
			return;
        
        // Move and drag events count as user input as well as taps, so dragging the list also
        // pauses the auto-scroll.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ||
			ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE ||
			ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
        {
			ButtonClick();
        }
	}
	
	private void ButtonClick()
	{
		_userTaped = true;
		_lastTap = DateTime.UtcNow;
		_scrollPos = _scrollList.ScrollPosition;
	}
	
}
