/*
 * Holds the player's identity and display name. A Local account builds its ID from the analytics
 * user ID and reads its name from PlayerPrefs, and SetName can change and save that name. Any
 * other type starts empty and uneditable until SetUser copies in an authenticated platform user.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;

public class Account
{
    private static string _NameKey = "localName";

    private static string _DefaultName = "Anonymous";

    private static int _MaxNameLength = 24;

    private string _id;

    private string _name;

    private AccountType _type;

    private bool _hasName;

    private bool _canEdit;

    private bool _authenticated;

    private bool _underage;

    public string ID => _id;

    public string Name => _name;

    public AccountType Type => _type;

    public bool Editable => _canEdit;

    public bool HasName => _hasName;

    public bool Authenticated => _authenticated;

    public Account(AccountType type)
    {
        _type = type;
        if (_type == AccountType.Local)
        {
            _id = "lcl." + AnalyticsSessionInfo.userId;
            _canEdit = true;
            _authenticated = true;
            _underage = false;
            // True only if a name was saved earlier, so the fallback default does not count as a
            // chosen name.
            _hasName = PlayerPrefs.HasKey(_NameKey);
            string storedName = PlayerPrefs.GetString(_NameKey, _DefaultName);
            // Stored names are cut to 24 characters; a 30-character name keeps its first 24.
            _name = storedName.Substring(0, Math.Min(_MaxNameLength, storedName.Length));
            return;
        }

        _id = "";
        _name = "";
        _hasName = false;
        _canEdit = false;
        _authenticated = false;
        _underage = false;
    }

    public void SetUser(ILocalUser user)
    {
        _authenticated = user.authenticated;
        // An unauthenticated user changes nothing else, so ID, name and editability stay as the
        // constructor set them.
        if (!_authenticated)
        {
            return;
        }

        _hasName = true;
        _canEdit = false;
        _underage = user.underage;
        _name = user.userName;
        // The prefix records which source the ID came from, keeping IDs from different platforms
        // apart.
        if (_type == AccountType.PlayStore)
        {
            _id = "and." + user.id;
        }
        else if (_type == AccountType.GameCenter)
        {
            _id = "ios." + user.id;
        }
        else
        {
            _id = "und." + user.id;
        }
    }

    public string SetName(string name)
    {
        // Platform accounts keep their platform name; the caller gets it back unchanged.
        if (!_canEdit)
        {
            return _name;
        }

        if (name.Length == 0)
        {
            name = _DefaultName;
        }

        _name = name;
        _hasName = true;
        PlayerPrefs.SetString(_NameKey, _name);
        PlayerPrefs.Save();
        return _name;
    }
}
