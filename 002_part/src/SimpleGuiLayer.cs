/*
 * Keeps a static stack of GUI layers in creation order, and each constructor pushes itself onto
 * it. OnGUI draws every layer on each pass, with GUI disabled for all layers except the newest. As
 * a result, only the top layer accepts input, while the layers below are still drawn.
 */
using System.Collections;
using UnityEngine;

public class SimpleGuiLayer
{
	private static ArrayList layers = new ArrayList();

	public SimpleGuiLayer()
	{
		SimpleGuiLayer.layers.Add(this);
	}

	public void Destory()
	{
		SimpleGuiLayer.layers.Remove(this);
	}

	public virtual void Display()
	{
	}

	public static void OnGUI()
	{
		if (SimpleGuiLayer.layers.Count == 0)
		{
			return;
		}
		GUI.enabled = false;
		for (int i = 0; i < SimpleGuiLayer.layers.Count - 1; i++)
		{
			((SimpleGuiLayer)SimpleGuiLayer.layers[i]).Display();
		}
		GUI.enabled = true;
		((SimpleGuiLayer)SimpleGuiLayer.layers[SimpleGuiLayer.layers.Count - 1]).Display();
	}

	public static SimpleGuiLayer GetTopLayer()
	{
		if (SimpleGuiLayer.layers.Count == 0)
		{
			return null;
		}
		return (SimpleGuiLayer)SimpleGuiLayer.layers[SimpleGuiLayer.layers.Count - 1];
	}

	public static void DestoryAll()
	{
		SimpleGuiLayer.layers.Clear();
	}

	public static void DestroyDialogs()
	{
		for (int i = 0; i < SimpleGuiLayer.layers.Count; i++)
		{
			if (SimpleGuiLayer.layers[i] is SimpleDialogBox)
			{
				// The i-- keeps the index on the element that shifts into the removed slot, so no
				// layer is skipped.
				SimpleGuiLayer.layers.RemoveAt(i--);
			}
		}
	}
}
