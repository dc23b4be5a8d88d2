/*
 * Tracks one achievement's progress as whole steps out of a fixed count plus a percentage, with
 * the time of the last change. LoadLocal or LoadSocial fill in the stored state, and SetProgress
 * or IncrementProgress then change it. Both stop changing it once it is complete. With reporting
 * on, Local accounts write to PlayerPrefs keys built from the local ID, while GameCenter and
 * PlayStore go through Social.ReportProgress with that platform's ID. Compare orders achievements
 * for display lists.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Achievement
{
    /// <summary>
    /// The placeholder is filled with the local ID, giving each achievement its own progress key
    /// and update-time key.
    /// </summary>
    private static string _ProgressKeyFmt = "localAProgress{0}";

    private static string _UpdateKeyFmt = "localAUpdate{0}";

    private AchievementType _type;

    private string _title;

    private string _description;

    private int _increments;

    private Sprite _imageComplete;

    private Sprite _imageIncomplete;

    private Color _color;

    private string _localID;

    private string _androidID;

    private string _iosID;

    private double _percent;

    private int _progress;

    /// <summary>
    /// Unix seconds in UTC; Time converts it to local time for display.
    /// </summary>
    private int _time;

    public AchievementType Type => _type;

    public double PercentCompleted => _percent;

    public bool IsCompleted => _progress >= _increments;

    public DateTime Time => DateTimeOffset.FromUnixTimeSeconds(_time).LocalDateTime;

    public string Title => _title;

    public string Description => _description;

    public Sprite Image
    {
        get
        {
            if (IsCompleted)
            {
                return _imageComplete;
            }

            return _imageIncomplete;
        }
    }

    /// <summary>
    /// Sort order: incomplete before complete; among completed, the newest first; among incomplete,
    /// the higher percentage first, then by local ID. For example, two completed achievements dated
    /// day 2 and day 5 sort with day 5 first.
    /// </summary>
    public static int Compare(Achievement a, Achievement b)
    {
        if (a.IsCompleted && !b.IsCompleted)
        {
            return 1;
        }

        if (!a.IsCompleted && b.IsCompleted)
        {
            return -1;
        }

        if (a.IsCompleted && b.IsCompleted)
        {
            return DateTime.Compare(b.Time, a.Time);
        }

        if (a.PercentCompleted > b.PercentCompleted)
        {
            return -1;
        }

        if (a.PercentCompleted < b.PercentCompleted)
        {
            return 1;
        }

        return string.Compare(a._localID, b._localID);
    }

    public Achievement(AchievementType type, string id, AchievementDefinition definition)
    {
        _type = type;
        _title = definition.title;
        _description = definition.description;
        _imageComplete = definition.imageComplete;
        _imageIncomplete = definition.imageIncomplete;
        _color = definition.color;
        _localID = id;
        _androidID = definition.android;
        _iosID = definition.ios;
        _increments = definition.increments;
        _progress = 0;
        _percent = 0.0;
        _time = 0;
    }

    /// <summary>
    /// Any of the three IDs matches, so an ID from a platform callback finds the same achievement
    /// as a local one.
    /// </summary>
    public bool MatchesID(string id)
    {
        if (_localID == id || _androidID == id || _iosID == id)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only progress is cleared; the stored time is kept. With report false the change stays in
    /// memory.
    /// </summary>
    public void Reset(AccountType type, bool report)
    {
        _progress = 0;
        _percent = 0.0;
        if (!report)
        {
            return;
        }

        if (type == AccountType.Local)
        {
            SaveLocal();
        }
        else if (type == AccountType.GameCenter)
        {
            Social.ReportProgress(_iosID, _percent, OnAchievementSaved);
        }
        else if (type == AccountType.PlayStore)
        {
            Social.ReportProgress(_androidID, _percent, OnAchievementSaved);
        }
    }

    public void LoadSocial(AccountType type, IAchievement achievement)
    {
        // Reporting is off so a loaded value is not sent straight back. SetProgress stamps the
        // current time, which the next lines replace with the platform's last reported date. If
        // this achievement is already complete in memory, its progress stays but the time is still
        // taken.
        SetProgress(type, achievement.percentCompleted, report: false);
        DateTimeOffset dateTimeOffset = achievement.lastReportedDate.ToUniversalTime();
        _time = (int)dateTimeOffset.ToUnixTimeSeconds();
        Debug.Log("Loaded social achievement <" + achievement.id + ", " + _localID + "> with progress = <" + _percent + ">");
    }

    public void LoadLocal()
    {
        _progress = PlayerPrefs.GetInt(string.Format(_ProgressKeyFmt, _localID), 0);
        // Clamps the stored value to 0 through _increments, so a stored 7 with 5 increments
        // becomes 5, giving 100 percent.
        if (_progress < 0)
        {
            _progress = 0;
        }

        if (_progress > _increments)
        {
            _progress = _increments;
        }

        _percent = ((double)_progress / _increments) * 100.0;
        _time = PlayerPrefs.GetInt(string.Format(_UpdateKeyFmt, _localID), 0);
        Debug.Log("Loaded local achievement <" + _localID + "> with progress = <" + _percent + ">");
    }

    public bool SetProgress(AccountType type, double percent, bool report)
    {
        // A completed achievement is frozen: no new time, no report, and false tells the caller
        // nothing changed.
        if (_progress == _increments)
        {
            return false;
        }

        if (percent >= 100.0)
        {
            _progress = _increments;
            _percent = 100.0;
        }
        else if (percent <= 0.0)
        {
            _progress = 0;
            _percent = 0.0;
        }
        else
        {
            // Steps are truncated while the given percentage is kept as is: with 10 increments, 45
            // percent gives 4 steps and _percent 45.
            _progress = (int)(percent * _increments * 0.01);
            _percent = percent;
        }

        _time = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        if (report)
        {
            if (type == AccountType.Local)
            {
                SaveLocal();
            }
            else if (type == AccountType.GameCenter)
            {
                Social.ReportProgress(_iosID, _percent, OnAchievementSaved);
            }
            else if (type == AccountType.PlayStore)
            {
                Social.ReportProgress(_androidID, _percent, OnAchievementSaved);
            }
        }

        return true;
    }

    public bool IncrementProgress(AccountType type, int increment, bool report)
    {
        if (_progress == _increments)
        {
            return false;
        }

        // A negative increment lowers progress; the clamps below keep it within 0 and _increments.
        _progress += increment;
        if (_progress < 0)
        {
            _progress = 0;
        }

        if (_progress > _increments)
        {
            _progress = _increments;
        }

        _time = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Percent follows from the steps, so 3 of 4 gives 75.
        _percent = ((double)_progress / _increments) * 100.0;
        if (report)
        {
            if (type == AccountType.Local)
            {
                SaveLocal();
            }
            else if (type == AccountType.GameCenter)
            {
                Social.ReportProgress(_iosID, _percent, OnAchievementSaved);
            }
            else if (type == AccountType.PlayStore)
            {
                // For PlayStore this method reports nothing and only logs a warning.
                Debug.LogWarning("Invalid account type -- non-Android device");
            }
        }

        // Since a call on an already completed achievement returned false above, true here means
        // this call completed it.
        return _progress == _increments;
    }

    private void SaveLocal()
    {
        // Both keys are written before a single Save call.
        PlayerPrefs.SetInt(string.Format(_UpdateKeyFmt, _localID), _time);
        PlayerPrefs.SetInt(string.Format(_ProgressKeyFmt, _localID), _progress);
        PlayerPrefs.Save();
        Debug.Log("Saved local achievement <" + _localID + "> with progress = <" + _percent + ">");
    }

    private void OnAchievementSaved(bool success)
    {
        Debug.Log("Reported social achievement <" + _localID + "> with progress = <" + _percent + "> and result = <" + success + ">");
    }
}
