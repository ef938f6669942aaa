/*
 * Holds a player's level, experience and fame, raises Changed whenever one is set or loaded, and
 * saves them under fixed keys. Subclasses can group several sets between BeginUpdate and EndUpdate
 * so listeners hear one Changed at the end.
 */
using System;
using UnityEngine;

public class Player
{
    public Player()
    {
    }

    public int Level
    {
        get { return _level; }
        set
        {
            _level = value;
            OnChanged();
        }
    }

    public int Xp
    {
        get { return _xp; }
        set
        {
            _xp = value;
            // OnXpChanged runs before Changed, so whatever a subclass does with the new experience
            // is done when listeners are told.
            OnXpChanged();
            OnChanged();
        }
    }

    public int Fame
    {
        get { return _fame; }
        set
        {
            _fame = value;
            OnChanged();
        }
    }

    protected virtual void OnXpChanged()
    {
    }

    // Between BeginUpdate and EndUpdate the changes are collected and Changed is raised once at the end.
    protected void BeginUpdate()
    {
        // Counts nesting, so an inner EndUpdate does not fire while an outer update is still open.
        ++_updateDepth;
    }

    protected void EndUpdate()
    {
        --_updateDepth;
        if (_updateDepth == 0 && _changedPending)
        {
            _changedPending = false;
            OnChanged();
        }
    }

    protected void OnChanged()
    {
        if (_updateDepth > 0)
        {
            _changedPending = true;
            return;
        }

        if (Changed != null)
        {
            Changed(this, EventArgs.Empty);
        }
    }

    public virtual void Save(SaveObject saveObject, SaveDocument document)
    {
        saveObject["Level"] = _level;
        saveObject["Xp"] = _xp;
        saveObject["Fame"] = _fame;
    }

    // The fields are set directly, so loading raises no level-up.
    public virtual void Load(SaveObject saveObject, SaveDocument document)
    {
        // Each key must be present and hold a number; a missing key reads as null and the int
        // conversion throws.
        _level = (int)saveObject["Level"];
        _xp = (int)saveObject["Xp"];
        _fame = (int)saveObject["Fame"];

        OnChanged();
    }

    protected int _level;
    protected int _xp;
    protected int _fame;

    private int _updateDepth;
    private bool _changedPending;

    public event EventHandler Changed;
}
