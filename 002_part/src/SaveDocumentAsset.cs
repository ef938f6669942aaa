/*
 * Keeps a save document in an asset as its raw serialized bytes.
 */
using UnityEngine;

public class SaveDocumentAsset : ScriptableObject
{
    public SaveDocument Document
    {
        get
        {
            // Decodes a new document on each read, so edits to it persist only when it is assigned
            // back.
            return SaveDocument.FromRawBytes(_data);
        }

        set
        {
            _data = value.GetRawBytes();
        }
    }

    [HideInInspector]
    public byte[] _data;
}
