/*
 * Gives read-only access to a progress balloon's bar.
 */
using UnityEngine;

[AddComponentMenu("UIHandlers/Progress Balloon")]
public class ProgressBalloonHandler : MonoBehaviour
{
    public UIProgressBar _progressBar;

    public UIProgressBar ProgressBar
    {
        get { return _progressBar; }
    }
}
