using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class CNGSSocialMessage
{
    private const string m_ExternalFileName = 
        #if UNITY_IPHONE && !UNITY_EDITOR
                "__Internal";
        #else
                "ngserv";
        #endif

	[DllImport(m_ExternalFileName, EntryPoint="CNGSSocialMessage_New")]
    private static extern System.IntPtr CNGSSocialMessage_New(CNGSConst.SocialNetworkType type);

    [DllImport(m_ExternalFileName, EntryPoint="CNGSSocialMessage_Delete")]
    private static extern void CNGSSocialMessage_Delete(System.IntPtr ptr);

    [DllImport(m_ExternalFileName, EntryPoint="CNGSSocialMessage_SetParam")]
    private static extern bool CNGSSocialMessage_SetParam(System.IntPtr ptr, string key, string value);

    // public interface
    public IntPtr m_ptr;
    
    public CNGSSocialMessage(CNGSConst.SocialNetworkType type)
    {
        m_ptr = CNGSSocialMessage_New(type);
    }

    ~CNGSSocialMessage()
    {
        // mono will not call delete here, weird
        // so please call manually
        CNGSSocialMessage_Delete(m_ptr);
    }

    public bool SetParam(string key, string value)
    {
        return CNGSSocialMessage_SetParam(m_ptr, key, value);
    }
}
