using UnityEngine;

[AddComponentMenu("UIHandlers/Progress Banner")]
public class ProgressBannerHandler : MonoBehaviour
{
    public UIButton _accelerateButton; // used when in a HUD or Multiple Recipe Popup
    public SpriteText _accelerateCostText;
    public UIProgressBar _progressBar;
    public SpriteText _percentText;
    public SpriteText _timeRemainingText;

    #region Properties

    /** This proterty holds the reference to UI Button Accelerate's cost label */
    public SpriteText AccelerateCostText
    {
        get { return _accelerateCostText; }
    }

    /** This property holds the reference to accelerate button (used when Progress Bar HUD) */
    public UIButton AccelerateButton
    {
        get { return _accelerateButton; }
    }

    /** This property holds the reference to Percent Text*/
    public SpriteText PercentText
    {
        get { return _percentText; }
    }

    /** This property holds the reference to UI Progress Bar*/
    public UIProgressBar ProgressBar
    {
        get { return _progressBar; }
    }

    /** This property holds the reference to time remaining label*/
    public SpriteText TimeRemainingText
    {
         get { return _timeRemainingText; }
    }
    #endregion
}
