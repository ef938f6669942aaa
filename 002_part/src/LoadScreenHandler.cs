using UnityEngine;

/// <summary>
/// This script controls the animation, UI display, and content of the loading screen
/// </summary>
public class LoadScreenHandler : MonoBehaviour
{
	public UIProgressBar _progressBar;
	public SpriteText _percent;
	public SpriteText _statusText;
	
	#region Public Properties
	
	/// <summary>
	/// Get the percent counter.
	/// </summary>
	public SpriteText Percent
	{
		get { return _percent; }
	}
	
	/// <summary>
	/// Gets the progress bar.
	/// </summary>
	public UIProgressBar ProgressBar
	{
		get { return _progressBar; }
	}
	
	/// <summary>
	/// Gets the status text.
	/// </summary>
	public SpriteText StatusText
	{
		get { return _statusText; }
	}
	#endregion
}
