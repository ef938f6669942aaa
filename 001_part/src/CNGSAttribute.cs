/*
 * Managed handle for one native attribute. Each constructor asks the native library to create an
 * attribute of the type matching its value argument and keeps the returned pointer in m_ptr. Every
 * getter passes m_ptr back to read the name, type, collection type or value. The finalizer deletes
 * that pointer, so the native attribute lives until this wrapper is collected.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class CNGSAttribute {
	
	// This const MUST match the dll !!! IMPORTANT!
	private const string m_ExternalFileName = "ngserv";
	
	// These are the methods of the NGS Singleton that need to be visible for interoperating with mobilesource. 
	
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr CNGSAttribute_New_uint8 (string name, byte dataValue, int collectionType);
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr CNGSAttribute_New_uint16 (string name, ushort dataValue, int collectionType);
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr CNGSAttribute_New_uint32 (string name, uint dataValue, int collectionType);
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr CNGSAttribute_New_uint64 (string name, ulong dataValue, int collectionType);
	
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr CNGSAttribute_New_int8 (string name, sbyte dataValue, int collectionType);
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr CNGSAttribute_New_int16 (string name, short dataValue, int collectionType);
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr CNGSAttribute_New_int32 (string name, int dataValue, int collectionType);
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr CNGSAttribute_New_int64 (string name, long dataValue, int collectionType);
	
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr CNGSAttribute_New_str (string name, string dataValue, bool isBase64, int collectionType);
	[DllImport(m_ExternalFileName)] private static extern System.IntPtr CNGSAttribute_New_encode (string name, byte []pDataToEncode, int dataLength, int collectionType);
	
	/// <summary>
	/// Only the finalizer calls this, once for each wrapper that is collected.
	/// </summary>
	[DllImport(m_ExternalFileName)] private static extern void CNSAttribute_Delete (System.IntPtr attribute);
	
	[DllImport(m_ExternalFileName)] private static extern string CNSAttribute_getName (System.IntPtr attribute);
	[DllImport(m_ExternalFileName)] private static extern int CNSAttribute_getDataType (System.IntPtr attribute);
	[DllImport(m_ExternalFileName)] private static extern int CNSAttribute_getCollectionType (System.IntPtr attribute);

	[DllImport(m_ExternalFileName)] private static extern sbyte CNSAttribute_getVal_int8 (System.IntPtr attribute);
	[DllImport(m_ExternalFileName)] private static extern short CNSAttribute_getVal_int16 (System.IntPtr attribute);
	[DllImport(m_ExternalFileName)] private static extern int CNSAttribute_getVal_int32 (System.IntPtr attribute);
	[DllImport(m_ExternalFileName)] private static extern long CNSAttribute_getVal_int64 (System.IntPtr attribute);

	[DllImport(m_ExternalFileName)] private static extern byte CNSAttribute_getVal_uint8 (System.IntPtr attribute);
	[DllImport(m_ExternalFileName)] private static extern ushort CNSAttribute_getVal_uint16 (System.IntPtr attribute);
	[DllImport(m_ExternalFileName)] private static extern uint CNSAttribute_getVal_uint32 (System.IntPtr attribute);
	[DllImport(m_ExternalFileName)] private static extern ulong CNSAttribute_getVal_uint64 (System.IntPtr attribute);

	[DllImport(m_ExternalFileName)] private static extern string CNSAttribute_getVal_string (System.IntPtr attribute);
	[DllImport(m_ExternalFileName)] private static extern int CNSAttribute_getVal_base64 (System.IntPtr attribute, byte []pRawDataArray);

	/// <summary>
	/// Numbers the type code returned by the native getDataType. getDataType casts the int straight
	/// to this enum, so these values must stay as they are. INT32 is an alias for NGS_INT32 (7),
	/// not a separate type.
	/// </summary>
	public enum DataType : int
	{
		NGS_STRING = 0,
		NGS_UINT8 = 1,
		NGS_UINT16 = 2,
		NGS_UINT32 = 3,
		NGS_UINT64 = 4,
		NGS_INT8 = 5,
		NGS_INT16 = 6,
		NGS_INT32 = 7,
		NGS_INT64 = 8,
		NGS_BASE64 = 9,
		INT32 = NGS_INT32,
	};
	
	/// <summary>
	/// Public, so outside code can read or overwrite it; whatever pointer it holds when the object
	/// is collected is the one the finalizer deletes.
	/// </summary>
	public System.IntPtr m_ptr;
	/// <summary>
	/// Wraps an existing native pointer. The finalizer deletes it as well, so from here on this
	/// wrapper owns the pointer.
	/// </summary>
	public CNGSAttribute(System.IntPtr ptr)
	{
		m_ptr = ptr;
	}
	
	/// <summary>
	/// The C# type of the value picks the native constructor. new CNGSAttribute("n", (byte)3, t)
	/// creates a uint8 attribute, while a plain literal 3 picks the int overload and an int32
	/// attribute, so cast to choose a width.
	/// </summary>
	public CNGSAttribute(string name, byte dataValue, int collectionType)
	{
		m_ptr = CNGSAttribute_New_uint8(name, dataValue, collectionType);
	}
	
	public CNGSAttribute(string name, ushort dataValue, int collectionType)
	{
		m_ptr = CNGSAttribute_New_uint16(name, dataValue, collectionType);
	}
	
	public CNGSAttribute(string name, uint dataValue, int collectionType)
	{
		m_ptr = CNGSAttribute_New_uint32(name, dataValue, collectionType);
	}
	
	public CNGSAttribute(string name, ulong dataValue, int collectionType)
	{
		m_ptr = CNGSAttribute_New_uint64(name, dataValue, collectionType);
	}
	
	public CNGSAttribute(string name, sbyte dataValue, int collectionType)
	{
		m_ptr = CNGSAttribute_New_int8(name, dataValue, collectionType);
	}
	
	public CNGSAttribute(string name, short dataValue, int collectionType)
	{
		m_ptr = CNGSAttribute_New_int16(name, dataValue, collectionType);
	}
	
	public CNGSAttribute(string name, int dataValue, int collectionType)
	{
		m_ptr = CNGSAttribute_New_int32(name, dataValue, collectionType);
	}
	
	public CNGSAttribute(string name, long dataValue, int collectionType)
	{
		m_ptr = CNGSAttribute_New_int64(name, dataValue, collectionType);
	}
	
	/// <summary>
	/// String attributes carry an isBase64 flag that is forwarded unchanged; raw bytes go through
	/// the next constructor instead.
	/// </summary>
	public CNGSAttribute(string name, string dataValue, bool isBase64, int collectionType)
	{
		m_ptr = CNGSAttribute_New_str(name, dataValue, isBase64, collectionType);
	}
	
	/// <summary>
	/// The array and dataLength are passed separately; nothing here checks dataLength against the
	/// array's actual length.
	/// </summary>
	public CNGSAttribute(string name, byte []pDataToEncode, int dataLength, int collectionType)
	{
		m_ptr = CNGSAttribute_New_encode(name, pDataToEncode, dataLength, collectionType);
	}

	/// <summary>
	/// Runs on the finalizer thread at a time set by the garbage collector, so the native attribute
	/// can outlive its last use; the class offers no method to free it earlier.
	/// </summary>
	~CNGSAttribute()
	{
		CNSAttribute_Delete(m_ptr);
	}

	public string getName()
	{
		return CNSAttribute_getName(m_ptr);
	}
	
	/// <summary>
	/// Direct cast: a native code with no matching member still becomes a DataType value, just an
	/// unnamed one.
	/// </summary>
	public DataType getDataType()
	{
		return (DataType) CNSAttribute_getDataType(m_ptr);
	}
	
	public int getCollectionType()
	{
		return CNSAttribute_getCollectionType(m_ptr);
	}

	/// <summary>
	/// Each typed getter reads the value at its own width; use the one that matches getDataType,
	/// for example NGS_UINT16 (2) with getVal_uint16.
	/// </summary>
	public sbyte getVal_int8()
	{
		return CNSAttribute_getVal_int8 (m_ptr);
	}

	public short getVal_int16()
	{
		return CNSAttribute_getVal_int16 (m_ptr);
	}

	public int getVal_int32()
	{
		return CNSAttribute_getVal_int32 (m_ptr);
	}

	public long getVal_int64()
	{
		return CNSAttribute_getVal_int64 (m_ptr);
	}

	public byte getVal_uint8()
	{
		return CNSAttribute_getVal_uint8 (m_ptr);
	}

	public ushort getVal_uint16()
	{
		return CNSAttribute_getVal_uint16 (m_ptr);
	}

	public uint getVal_uint32()
	{
		return CNSAttribute_getVal_uint32 (m_ptr);
	}

	public ulong getVal_uint64()
	{
		return CNSAttribute_getVal_uint64 (m_ptr);
	}

	public string getVal_string()
	{
		return CNSAttribute_getVal_string (m_ptr);
	}

	/// <summary>
	/// The caller supplies the buffer. Because a byte array is pinned for the call, bytes the
	/// native side writes into it are visible afterwards, and the native int result is returned
	/// unchanged.
	/// </summary>
	public int getVal_base64(byte []pRawDataArray)
	{
		return CNSAttribute_getVal_base64 (m_ptr, pRawDataArray);
	}

}
