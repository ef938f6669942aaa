/*
 * Saves and restores the local user's device id, level, experience and tent id through the
 * CSaveRestoreInterface base class. getData turns the four fields into attributes whose names come
 * from getTokenNameFor. setData clears the fields and then reads the same names back, calling
 * dataNotFound for each missing key. compareData and copyData cast their source to this type and
 * work on the same four fields.
 */
using System.Collections;

/// <summary>
/// Contains all the user data that needs to be saved between sessions.
/// </summary>
public class GServeLocalUserData : CSaveRestoreInterface {
    private static string COLLECTION_NAME = "LOCALUSERDATA";
    private static string DEVICEID        = "DEVICEID";
    private static string LEVEL           = "LEVEL";
    private static string XP              = "XP";
    private static string BIGTOPTENTID    = "BIGTOPTENTID";

    private static int COLLECTION_TYPE = 1000; // must be >= 1000 (below is a descriptor type)
    /// <summary>
    /// This version is passed to the base constructor together with COLLECTION_TYPE.
    /// </summary>
    private static int LOCALUSERDATA_CURRENT_VERSION = 1;

    public string _deviceID;
    public int _level;
    public int _xp;
    public int _bigTopTentID;

    /// <summary>
    /// A new instance starts from the resetData defaults: an empty device id and a zero level, xp
    /// and tent id.
    /// </summary>
    public GServeLocalUserData() : base(COLLECTION_TYPE, LOCALUSERDATA_CURRENT_VERSION) {
        resetData();
    }

    /// <summary>
    /// The base constructor copies its own state from the source, and the four fields are copied
    /// here.
    /// </summary>
    public GServeLocalUserData(GServeLocalUserData localUserData) : base(localUserData) {
        _deviceID = localUserData._deviceID;
        _level    = localUserData._level;
        _xp       = localUserData._xp;
        _bigTopTentID = localUserData._bigTopTentID;
    }

    #region implementation of CSaveRestoreInterface
    public override string getCollectionName() {
        return COLLECTION_NAME;
    }

    public override void resetData() {
        _deviceID     = string.Empty;
        _level        = 0;
        _xp           = 0;
        _bigTopTentID = 0;
    }

    public override void getData(ArrayList attributes) {
        // Key names are derived through getTokenNameFor, and setData derives them the same way so
        // that it finds them again.
        string deviceIDName = getTokenNameFor(DEVICEID);
        string levelName = getTokenNameFor(LEVEL);
        string xpName = getTokenNameFor(XP);
        string bigTopTentIDName = getTokenNameFor(BIGTOPTENTID);
        // The device id uses the string overload with an extra false argument, and the three
        // numbers use the int overload. All four are tagged with m_collectionType.
        CNGSAttribute deviceID = new CNGSAttribute(deviceIDName, _deviceID, false, m_collectionType);
        CNGSAttribute level    = new CNGSAttribute(levelName, _level, m_collectionType);
        CNGSAttribute xp       = new CNGSAttribute(xpName, _xp, m_collectionType);
        CNGSAttribute bigTopTentID = new CNGSAttribute(bigTopTentIDName, _bigTopTentID, m_collectionType);
        attributes.Add(deviceID);
        attributes.Add(level);
        attributes.Add(xp);
        attributes.Add(bigTopTentID);
    }

    // Restoration of saved data
    public override void setData(Hashtable attributes) {
        // Resetting first leaves any missing field at its default. For example, a save without XP
        // restores _xp as 0, and dataNotFound is still called for it.
        resetData();
        string deviceIDName = getTokenNameFor(DEVICEID);
        string levelName = getTokenNameFor(LEVEL);
        string xpName = getTokenNameFor(XP);
        string bigTopTentIDName = getTokenNameFor(BIGTOPTENTID);
        if (attributes.ContainsKey(deviceIDName)) {
            _deviceID = ((CNGSAttribute)attributes[deviceIDName]).getVal_string();
        } else {
            dataNotFound();
        }
        if (attributes.ContainsKey(levelName)) {
            _level = ((CNGSAttribute)attributes[levelName]).getVal_int32();
        } else {
            dataNotFound();
        }
        if (attributes.ContainsKey(xpName)) {
            _xp = ((CNGSAttribute)attributes[xpName]).getVal_int32();
        } else {
            dataNotFound();
        }
        // If the key is present but holds a non-INT32 value, dataNotFound is not called; the field
        // is only set to 0.
        if (attributes.ContainsKey(bigTopTentIDName)) {
            CNGSAttribute bigTopTentIDAttribute = (CNGSAttribute)attributes[bigTopTentIDName];
            // Only an int32 value can be read here; any other data type (such as a SCORE) is handled as a 0, no tent.
            if (bigTopTentIDAttribute.getDataType() != CNGSAttribute.DataType.INT32) {
                _bigTopTentID = 0;
            } else {
                _bigTopTentID = ((CNGSAttribute)attributes[bigTopTentIDName]).getVal_int32();
            }
        } else {
            dataNotFound();
        }
    }

    /// <summary>
    /// The cast throws InvalidCastException if srcData is another CSaveRestoreInterface type. C#
    /// string == compares the device ids by value.
    /// </summary>
    public override bool compareData(CSaveRestoreInterface srcData) {
        return (_deviceID     == ((GServeLocalUserData)srcData)._deviceID
             && _level        == ((GServeLocalUserData)srcData)._level
             && _xp           == ((GServeLocalUserData)srcData)._xp
             && _bigTopTentID == ((GServeLocalUserData)srcData)._bigTopTentID);
    }

    /// <summary>
    /// Uses the same cast as compareData and returns true whenever the cast succeeds.
    /// </summary>
    public override bool copyData(CSaveRestoreInterface srcData) {
        _deviceID       = ((GServeLocalUserData)srcData)._deviceID;
        _level          = ((GServeLocalUserData)srcData)._level;
        _xp             = ((GServeLocalUserData)srcData)._xp;
        _bigTopTentID   = ((GServeLocalUserData)srcData)._bigTopTentID;
        return true;
    }
    #endregion
}
