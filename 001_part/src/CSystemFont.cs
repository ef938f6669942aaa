/*
 * Wraps a native font handle from the ngserv library that renders a text string into encoded image
 * bytes, which GetTextTexture turns into a Unity Texture2D. The rendered text is made by
 * CreateTextTexture, read by GetTextTexture and freed by ReleaseTextTexture. The native font
 * itself is deleted only in the finalizer.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class CSystemFont
{
	// external file that will be bound to this class
	private const string m_ExternalFileName = "ngserv";

	private IntPtr m_font;
	
	[DllImport (m_ExternalFileName)]
	static private extern IntPtr SystemFont_New(string fontName, int fontHeight, bool antiAliasing);
	
	[DllImport (m_ExternalFileName)]
	static private extern void SystemFont_Delete(IntPtr font);
	
	[DllImport (m_ExternalFileName)]
	static private extern bool SystemFont_CreateTextTexture(IntPtr font, string text, uint fontColor, uint bgColor);
	
	[DllImport (m_ExternalFileName)]
	static private extern void SystemFont_ReleaseTextTexture(IntPtr font);
	
	[DllImport (m_ExternalFileName)]
	static private extern int SystemFont_GetTextTexture(IntPtr font, byte[] texData);
	
	// for exposing to the outside world
	public CSystemFont(int fontHeight)
	{
		// A null name leaves the choice of font to the native side, with anti-aliasing on.
		m_font = SystemFont_New(null, fontHeight, true);
	}
	
	public CSystemFont(string fontName, int fontHeight, bool antiAliasing)
	{
		m_font = SystemFont_New(fontName, fontHeight, antiAliasing);
	}
	
	~CSystemFont()
	{
		SystemFont_Delete(m_font);
	}
	
	public bool CreateTextTexture(string text, uint fontColor, uint bgColor)
	{
		return SystemFont_CreateTextTexture(m_font, text, fontColor, bgColor);
	}
	
	public void ReleaseTextTexture()
	{
		SystemFont_ReleaseTextTexture(m_font);
	}
	
	public Texture2D GetTextTexture()
	{
		byte[] data = null;
		
		// The first call passes a null buffer to learn the byte size, and the second fills a
		// buffer of that size; a size of zero or less returns null.
		int datasize = SystemFont_GetTextTexture(m_font, data);
		
		if(datasize > 0)
		{
			data = new byte[datasize];
			
			SystemFont_GetTextTexture(m_font, data);
			
			// LoadImage resizes the 1x1 texture to the decoded image's dimensions.
			Texture2D tex = new Texture2D(1, 1);
			tex.LoadImage(data);
			
			return tex;
		}
		
		return null;
	}
};
