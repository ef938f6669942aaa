using UnityEngine;

public class SimpleDialogBox : SimpleGuiLayer
{
	private SimpleDialogBox.DialogCallBack callback;

	private string title;

	private string message;

	private string buttonLeft;

	private string buttonRight;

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
		int left = Screen.width >> 2;
		int top = Screen.height >> 2;
		GUI.Box(new Rect((float)left, (float)top, (float)(Screen.width >> 1), (float)(Screen.height >> 1)), this.title);
		int labelY = (top >> 1) + top;
		GUI.Label(new Rect((float)left, (float)labelY, (float)(Screen.width >> 1), (float)top), this.message);
		int buttonHeight = top >> 2;
		int buttonY = labelY + top + (buttonHeight >> 1);
		if (this.buttonLeft != null && this.buttonRight == null)
		{
			int buttonX = (left >> 1) + left + (left >> 2);
			if (GUI.Button(new Rect((float)buttonX, (float)buttonY, (float)(left >> 1), (float)buttonHeight), this.buttonLeft))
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
			int buttonX = (left >> 1) + left - 10;
			if (GUI.Button(new Rect((float)buttonX, (float)buttonY, (float)(left >> 1), (float)buttonHeight), this.buttonLeft))
			{
				if (this.callback != null)
				{
					this.callback(1);
				}
				base.Destory();
			}
			buttonX += 20;
			if (GUI.Button(new Rect((float)(buttonX + (left >> 1)), (float)buttonY, (float)(left >> 1), (float)buttonHeight), this.buttonRight))
			{
				if (this.callback != null)
				{
					this.callback(2);
				}
				base.Destory();
			}
		}
	}

	public delegate void DialogCallBack(int button);
}
