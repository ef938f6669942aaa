/*
 * Fills a reusable popup from a PopupInfo: up to two icons, title and message text, up to three
 * labelled buttons and an optional cancel button. Awake records each button's initial screen
 * position. SetInfo first calls ResetPopup to restore those positions and re-activate the buttons
 * before applying new content, so a popup shown again does not keep the previous layout. After
 * setting labels and callbacks, SetInfo hides unused buttons based on how many labels were given
 * and centres a lone button.
 */
using UnityEngine;

[AddComponentMenu("Game/Popup Control")]
public class PopupControl : MonoBehaviour
{
    public Transform _iconOne;
    public Transform _iconTwo;
    
    public UIButton _buttonOne;
    public UIButton _buttonTwo;
    public UIButton _buttonThree;
    public UIButton _buttonCancel;
    
    public SpriteText _titleLabel;
    public SpriteText _msgLabel;
    
    public SpriteText _buttonOneLabel;
    public SpriteText _buttonTwoLabel;
    public SpriteText _buttonThreeLabel;
    
    /// <summary>
    /// Screen positions captured in Awake; ResetPopup uses them to undo the centring done by
    /// CentralizeButton.
    /// </summary>
    private Vector3 _buttonOneOriginalScreenPos;
    private Vector3 _buttonTwoOriginalScreenPos;
    private Vector3 _buttonThreeOriginalScreenPos;
    private Vector3 _buttonCancelOriginalScreenPos;
    
    /// <summary>
    /// Each button is optional; a missing one leaves its stored position at Vector3's default of
    /// zero.
    /// </summary>
    public void Awake()
    {
        if(_buttonOne)
        {
          _buttonOneOriginalScreenPos = _buttonOne.GetComponent<EZScreenPlacement>().screenPos;
        }
        if(_buttonTwo)
          _buttonTwoOriginalScreenPos = _buttonTwo.GetComponent<EZScreenPlacement>().screenPos;
        if(_buttonThree)
          _buttonThreeOriginalScreenPos = _buttonThree.GetComponent<EZScreenPlacement>().screenPos;
        if(_buttonCancel)
          _buttonCancelOriginalScreenPos = _buttonCancel.GetComponent<EZScreenPlacement>().screenPos;
    }
    
    private void ResetPopup()
    {
        if(_buttonOne)
        {
            _buttonOne.gameObject.SetActiveRecursively(true);
            _buttonOne.GetComponent<EZScreenPlacement>().PositionOnScreen(_buttonOneOriginalScreenPos);
        }
        if(_buttonTwo)
        {
            _buttonTwo.gameObject.SetActiveRecursively(true);
            _buttonTwo.GetComponent<EZScreenPlacement>().PositionOnScreen(_buttonTwoOriginalScreenPos);
        }
        if(_buttonThree)
        {
            _buttonThree.gameObject.SetActiveRecursively(true);
            _buttonThree.GetComponent<EZScreenPlacement>().PositionOnScreen(_buttonThreeOriginalScreenPos);
        }
        if(_buttonCancel)
        {
            // The cancel button is shown again here because SetInfo hides it when no cancel
            // callback is supplied.
            _buttonCancel.GetComponent<EZScreenPlacement>().PositionOnScreen(_buttonCancelOriginalScreenPos);
            _buttonCancel.Hide(false);
        }
    }
    
    public void SetInfo(PopupInfo popupInfo)
    {
        ResetPopup();
        
        if(_iconOne != null)
        {
            // An ID above zero replaces the static placeholder with a pooled icon instance
            // parented under the slot; zero or less shows the placeholder instead.
            if(popupInfo.IconOneID > 0)
            {
                _iconOne.gameObject.SetActiveRecursively(false);

                // Instantiate icon
                GameObject popupIcon =  GameObjectPool.Instance.Acquire(
                                                        PopupManager.Instance.Icons[popupInfo.IconOneID].WindowIcon);
                popupIcon.transform.localPosition = Vector3.zero;
    
                // Set it as child
                Utils.SetParent(popupIcon.transform, _iconOne);
            }
            else
            {
                _iconOne.gameObject.SetActiveRecursively(true);
            }
        }
        
        // The second slot has no placeholder toggle; it only receives an icon when an ID above
        // zero is given.
        if(_iconTwo != null && popupInfo.IconTwoID > 0)
        {
            // Instantiate icon
            GameObject popupIcon =  GameObjectPool.Instance.Acquire(
                                                    PopupManager.Instance.Icons[popupInfo.IconTwoID].WindowIcon);
            popupIcon.transform.localPosition = Vector3.zero;

            // Set it as child
            Utils.SetParent(popupIcon.transform, _iconTwo);
        }
        
        // A null title, message or label leaves the existing text in place; button callbacks are
        // wired only together with their label.
        if(popupInfo.Title != null && _titleLabel != null)
        {
            _titleLabel.Text = popupInfo.Title;
        }
        
        if(popupInfo.Message != null && _msgLabel != null)
        {
            _msgLabel.Text = popupInfo.Message;
        }
        
        if(popupInfo.ButtonOneLabel != null && _buttonOneLabel != null)
        {
            _buttonOneLabel.Text = popupInfo.ButtonOneLabel;
            _buttonOne.scriptWithMethodToInvoke = popupInfo.ButtonOneScriptToInvoke;
            _buttonOne.methodToInvoke = popupInfo.ButtonOneMethodToInvoke;
        }
        
        if(popupInfo.ButtonTwoLabel != null && _buttonTwoLabel != null)
        {
            _buttonTwoLabel.Text = popupInfo.ButtonTwoLabel;
            _buttonTwo.scriptWithMethodToInvoke = popupInfo.ButtonTwoScriptToInvoke;
            _buttonTwo.methodToInvoke = popupInfo.ButtonTwoMethodToInvoke;
        }
        
        if(popupInfo.ButtonThreeLabel != null && _buttonThreeLabel != null)
        {
            _buttonThreeLabel.Text = popupInfo.ButtonThreeLabel;
            _buttonThree.scriptWithMethodToInvoke = popupInfo.ButtonThreeScriptToInvoke;
            _buttonThree.methodToInvoke = popupInfo.ButtonThreeMethodToInvoke;
        }
        
        // Without a cancel callback the cancel button is hidden; ResetPopup un-hides it for the
        // next use.
        if(popupInfo.ButtonCancelScriptToInvoke != null)
        {
            _buttonCancel.scriptWithMethodToInvoke = popupInfo.ButtonCancelScriptToInvoke;
            _buttonCancel.methodToInvoke = popupInfo.ButtonCancelMethodToInvoke;
        }
        else
        {
            if(_buttonCancel != null)
            {
                _buttonCancel.Hide(true);
            }
        }
        
        // The count only looks at which labels are non-null, and the switch assumes they fill
        // buttons in order: with one label, button one is kept and centred while buttons two and
        // three are deactivated; with three labels nothing is hidden.
        int numButtons = 0;
        if(popupInfo.ButtonOneLabel != null)
        {
            numButtons++;
        }
        if(popupInfo.ButtonTwoLabel != null)
        {
            numButtons++;
        }
        if(popupInfo.ButtonThreeLabel != null)
        {
            numButtons++;
        }
        
        switch(numButtons)
        {
        case 0:
            SetButtonActiveState(_buttonOne, false);
            SetButtonActiveState(_buttonTwo, false);
            SetButtonActiveState(_buttonThree, false);
            break;
        case 1:
            SetButtonActiveState(_buttonTwo, false);
            SetButtonActiveState(_buttonThree, false);
            CentralizeButton(_buttonOne);
            break;
        case 2:
            SetButtonActiveState(_buttonThree, false);
            break;
        }
    }
    
    private void SetButtonActiveState(UIButton button, bool active)
    {
        if(button)
          button.gameObject.SetActiveRecursively(active);
    }
    
    /// <summary>
    /// Moves the button to horizontal screen position 0 while keeping its y and z; ResetPopup
    /// restores the original position.
    /// </summary>
    private void CentralizeButton(UIButton button)
    {
        EZScreenPlacement buttonPosition = button.GetComponent<EZScreenPlacement>();
        buttonPosition.PositionOnScreen(new Vector3(0,
                                                    buttonPosition.screenPos.y,
                                                    buttonPosition.screenPos.z));
    }
}
