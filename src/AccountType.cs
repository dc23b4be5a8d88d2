using UnityEngine;

/// <summary>
/// Type of account the user is using.
/// </summary>
public enum AccountType
{
    /// <summary>
    /// Values are implicit (Local is 0), so inserting a member before another renumbers the later
    /// ones.
    /// </summary>
    Local,
    PlayStore,
    GameCenter
}
