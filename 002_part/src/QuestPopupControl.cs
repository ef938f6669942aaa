/*
 * Fills a prefab-built quest popup from a QuestPopupInfo. Awake saves each assigned button's
 * screen position, and every SetInfo call first runs ResetPopup to reactivate the buttons and put
 * them back at those positions. SetInfo then sets the icon and the reward labels, the text labels
 * and the button callbacks. A reward whose value does not parse to a positive number is hidden.
 * When no XP reward is shown, the coin reward moves into the XP slot, and buttons without a label
 * are switched off.
 */
using UnityEngine;

public class QuestPopupControl : MonoBehaviour {
    // populate info for these holders in the prefab editor
    public Transform _iconOne;
   
    public UIButton _buttonOne;
    public UIButton _buttonTwo;
    public UIButton _buttonCancel;
    public SpriteText _titleLabel;
    public SpriteText _msgLabel;
    public SpriteText _msgSendingLabel;
    public SpriteText _buttonOneLabel;
    public SpriteText _buttonTwoLabel;
    public SpriteText _rewardLabelSoft;
    public SpriteText _rewardLabelXp;
    public SpriteText _sendLabelTime;
    
    #region private members

    /// <summary>
    /// Filled from each button's EZScreenPlacement in Awake; ResetPopup moves the buttons back here
    /// before every SetInfo.
    /// </summary>
    private Vector3 _buttonOneOriginalScreenPos;
    private Vector3 _buttonTwoOriginalScreenPos;
    private Vector3 _buttonCancelOriginalScreenPos;
    

    #endregion
    
    // Use this for initialization
    public void Awake () {
        //save the original positions
        if (_buttonOne)
        {
            // Unassigned buttons are skipped here and in ResetPopup, so their saved position stays
            // Vector3.zero and is never used.
            _buttonOneOriginalScreenPos = _buttonOne.GetComponent<EZScreenPlacement>().screenPos;
        }
        if (_buttonTwo)
        {
            _buttonTwoOriginalScreenPos = _buttonTwo.GetComponent<EZScreenPlacement>().screenPos;  
        }
        if (_buttonCancel)
        {
            _buttonCancelOriginalScreenPos = _buttonCancel.GetComponent<EZScreenPlacement>().screenPos;
        }
    }

    // Turn on buttons and reset them to original positions
    private void ResetPopup()
    {
        // An earlier SetInfo may have deactivated this button in its switch on numButtons;
        // reactivating it here undoes that.
        if (_buttonOne)
        {
            //turn the object on so we can move it
            _buttonOne.gameObject.SetActiveRecursively(true);
            _buttonOne.GetComponent<EZScreenPlacement>().PositionOnScreen(_buttonOneOriginalScreenPos);
        }
        if (_buttonTwo)
        {
            //turn the object on so we can move it
            _buttonTwo.gameObject.SetActiveRecursively(true);
            _buttonTwo.GetComponent<EZScreenPlacement>().PositionOnScreen(_buttonTwoOriginalScreenPos);
        }
        if (_buttonCancel)
        {
            _buttonCancel.GetComponent<EZScreenPlacement>().PositionOnScreen(_buttonCancelOriginalScreenPos);
            // The cancel button is shown again here, and SetInfo hides it once more when the info
            // has no cancel script.
            _buttonCancel.Hide(false);
        }
    }

    public void SetInfo(QuestPopupInfo popupInfo)
    {
        // This must run first, because the rest of SetInfo only fills in or hides. Without it,
        // buttons hidden by a previous popup would stay hidden.
        ResetPopup();
        
        #region Icon stuff

        // Set up the Icon
        if (_iconOne != null && popupInfo.IconOneID > 0)
        {
            // IconOneID indexes QuestManager.Instance.Icons, and an ID of 0 or below means no
            // icon. The window icon comes from GameObjectPool and is parented under _iconOne.
            GameObject avatarGo = GameObjectPool.Instance.Acquire(QuestManager.Instance.Icons[popupInfo.IconOneID].WindowIcon);
            avatarGo.transform.localPosition = Vector3.zero;
            Utils.SetParent(avatarGo.transform, _iconOne);           
        }

        // reward [IconSoft] / [IconXP] / does not occupy the same spot
        int rewardCount = 0;

        // XP arrives as a string. A null string hides both the label and the icon; otherwise the
        // string is parsed and shown only when the result is above zero, and rewardCount records
        // the used slot.
        if (_rewardLabelXp != null && popupInfo.RewardLabelXp != null)
        {
            int xp = 0;
            // TryParse leaves xp at 0 on failure, so "", "abc" and "-5" all take the hide branch,
            // while "150" is shown as "150" and rewardCount becomes 1.
            int.TryParse(popupInfo.RewardLabelXp, out xp);
            if (xp > 0)
            {
                _rewardLabelXp.Text = popupInfo.RewardLabelXp;
                rewardCount += 1;
            }
            else
            {
                // The icon is found by its child name under the label's parent; the label is
                // hidden only inside the same check.
                GameObject iconXp = _rewardLabelXp.transform.parent.FindChild("IconXP").gameObject;
                if (iconXp != null) 
                {
                    iconXp.SetActiveRecursively(false);
                    _rewardLabelXp.gameObject.SetActiveRecursively(false);
                }
            }
        }
        else if (_rewardLabelXp != null)
        {
            _rewardLabelXp.gameObject.SetActiveRecursively(false);
            _rewardLabelXp.transform.parent.FindChild("IconXP").gameObject.SetActiveRecursively(false);
        }

        if (_rewardLabelSoft != null && popupInfo.RewardLabelSoft != null)
        {
            int coins = 0;
            int.TryParse(popupInfo.RewardLabelSoft, out coins);
            if (coins > 0)
            {
                _rewardLabelSoft.Text = popupInfo.RewardLabelSoft;
                // A rewardCount of 0 means XP was not shown, so the coin icon and label take the
                // XP icon's and label's screen positions. Example: XP "0" with coins "200" draws
                // the coins where XP would be, leaving no gap.
                if (rewardCount == 0)
                {
                    GameObject iconSoft = _rewardLabelSoft.transform.parent.FindChild("IconSoft").gameObject;
                    if (iconSoft != null)
                    {
                        // The move needs _rewardLabelXp, because its icon and label give the
                        // target positions; without it the coins stay where the prefab puts them.
                        GameObject iconSrc = _rewardLabelXp != null ? _rewardLabelXp.transform.parent.FindChild("IconXP").gameObject : null;
                        Vector3 pos = Vector3.zero;
                        if (iconSrc != null)
                        {
                            pos = iconSrc.GetComponent<EZScreenPlacement>().screenPos;
                            iconSoft.GetComponent<EZScreenPlacement>().PositionOnScreen(pos);
                            
                            pos = _rewardLabelXp.GetComponent<EZScreenPlacement>().screenPos;
                            _rewardLabelSoft.GetComponent<EZScreenPlacement>().PositionOnScreen(pos);
                        }
                    }
                }
            }
            else
            {
                // Zero, negative or unparsable coins hide the coin icon and label, the same way as
                // for XP.
                GameObject iconSoft = _rewardLabelSoft.transform.parent.FindChild("IconSoft").gameObject;
                if (iconSoft != null)
                {
                    iconSoft.SetActiveRecursively(false);
                    _rewardLabelSoft.gameObject.SetActiveRecursively(false);
                }
            }
        }
        else if (_rewardLabelSoft != null)
        {
            _rewardLabelSoft.gameObject.SetActiveRecursively(false);
            _rewardLabelSoft.transform.parent.FindChild("IconSoft").gameObject.SetActiveRecursively(false);
        }
        #endregion

        // Set up remaining Labels
        if (popupInfo.SendLabelTime != null && _sendLabelTime != null)
        {
            // Each text is written only when both the info value and the holder are non-null, so a
            // null value keeps whatever text the label already had.
            _sendLabelTime.Text = popupInfo.SendLabelTime;
        }

        if (_msgSendingLabel != null && popupInfo.SendingMessage != null)
        {
            _msgSendingLabel.Text = popupInfo.SendingMessage;
        }

        if (popupInfo.Title != null && _titleLabel != null)
        {
            _titleLabel.Text = popupInfo.Title;
        }

        if (popupInfo.Message != null && _msgLabel != null)
        {
            _msgLabel.Text = popupInfo.Message;
        }

        // Set up Buttons with labels and function to run on press
        if (popupInfo.ButtonOneLabel != null && _buttonOneLabel != null)
        {
            // The label and its callback are set together: pressing the button calls the method
            // named in the info on the script the info supplies.
            _buttonOneLabel.Text = popupInfo.ButtonOneLabel;
            _buttonOne.scriptWithMethodToInvoke = popupInfo.ButtonOneScriptToInvoke;
            _buttonOne.methodToInvoke = popupInfo.ButtonOneMethodToInvoke;
        }

        if (popupInfo.ButtonTwoLabel != null && _buttonTwoLabel != null)
        {
            _buttonTwoLabel.Text = popupInfo.ButtonTwoLabel;
            _buttonTwo.scriptWithMethodToInvoke = popupInfo.ButtonTwoScriptToInvoke;
            _buttonTwo.methodToInvoke = popupInfo.ButtonTwoMethodToInvoke;
        }

        // Cancel depends on its script, not on a label; without a script the button is hidden
        // again after ResetPopup showed it.
        if (popupInfo.ButtonCancelScriptToInvoke != null && _buttonCancel != null)
        {
            _buttonCancel.scriptWithMethodToInvoke = popupInfo.ButtonCancelScriptToInvoke;
            _buttonCancel.methodToInvoke = popupInfo.ButtonCancelMethodToInvoke;
        }
        else if (_buttonCancel != null)
        {
            _buttonCancel.Hide(true);
        }


        // Button placement Offset
        int numButtons = 0;
        // The count depends only on the info's labels. Because case 1 always deactivates
        // _buttonTwo, a popup with a single button has to use the ButtonOne fields.
        if (popupInfo.ButtonOneLabel != null)
        {
            numButtons++;
        }

        if (popupInfo.ButtonTwoLabel != null)
        {
            numButtons++;
        }

        switch (numButtons)
        {
            case 0:
                SetButtonActiveState(_buttonOne, false);
                SetButtonActiveState(_buttonTwo, false);
                break;

            case 1:
                SetButtonActiveState(_buttonTwo, false);
                break;
    
            case 2:
                break;  
        }

    }

    /// <summary>
    /// This skips unassigned buttons. A button switched off here stays off until ResetPopup
    /// reactivates it in the next SetInfo.
    /// </summary>
    private void SetButtonActiveState(UIButton button, bool active)
    {
        if (button)
        {
            //turn the object on so we can move it
            button.gameObject.SetActiveRecursively(active);
        }
    }
}
