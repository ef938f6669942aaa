/*
 * Draws a dialog with Unity's immediate-mode GUI on each SimpleGuiLayer pass, showing a title, a
 * message and one or two buttons. A press calls the callback with 1 for the left button or 2 for
 * the right one, then removes the dialog from the layer stack.
 */
using UnityEngine;

public class SimpleDialogBox : SimpleGuiLayer
{
	private SimpleDialogBox.DialogCallBack callback;

	private string title;

	private string message;

	private string buttonLeft;

	private string buttonRight;

	/// <summary>
	/// The implicit base constructor pushes this dialog onto the layer stack, so it becomes the
	/// top, interactive layer.
	/// </summary>
	public SimpleDialogBox(string title, string message, string buttonLeft, string buttonRight, SimpleDialogBox.DialogCallBack callback)
	{
		this.title = title;
		this.message = message;
		this.buttonLeft = buttonLeft;
		this.buttonRight = buttonRight;
		this.callback = callback;
	}

	public override void Display()
	{
		GUI.skin.box.normal.textColor = Color.magenta;
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.skin.label.normal.textColor = Color.white;
		// For a 1024x768 screen: left 256 and top 192 give a 512x384 box, labelY = 96 + 192 = 288,
		// buttonHeight 48 and buttonY = 288 + 192 + 24 = 504.
		int left = Screen.width >> 2;
		int top = Screen.height >> 2;
		GUI.Box(new Rect(left, top, Screen.width >> 1, Screen.height >> 1), this.title);
		int labelY = (top >> 1) + top;
		GUI.Label(new Rect(left, labelY, Screen.width >> 1, top), this.message);
		int buttonHeight = top >> 2;
		int buttonY = labelY + top + (buttonHeight >> 1);
		// A single left button is centred. For a width of 1024, buttonX = 128 + 256 + 64 = 448, so
		// the 128-wide button spans 448 to 576 around the centre at 512.
		if (this.buttonLeft != null && this.buttonRight == null)
		{
			int buttonX = (left >> 1) + left + (left >> 2);
			if (GUI.Button(new Rect(buttonX, buttonY, left >> 1, buttonHeight), this.buttonLeft))
			{
				if (this.callback != null)
				{
					this.callback(1);
				}
				base.Destory();
			}
		}
		else if (this.buttonLeft != null)
		{
			// For two buttons on a 1024 width, the left one spans 374 to 502 and the right one 522
			// to 650, leaving a 20-pixel gap at the centre. If both labels are null, no button is
			// drawn.
			int buttonX = (left >> 1) + left - 10;
			if (GUI.Button(new Rect(buttonX, buttonY, left >> 1, buttonHeight), this.buttonLeft))
			{
				if (this.callback != null)
				{
					this.callback(1);
				}
				base.Destory();
			}
			buttonX += 20;
			if (GUI.Button(new Rect(buttonX + (left >> 1), buttonY, left >> 1, buttonHeight), this.buttonRight))
			{
				if (this.callback != null)
				{
					this.callback(2);
				}
				base.Destory();
			}
		}
	}

	/// <summary>
	/// Receives 1 for the left button or 2 for the right button.
	/// </summary>
	public delegate void DialogCallBack(int button);
}
