using UnityEngine;

/// <summary>
/// Receives notifications when authentication completes.
/// </summary>
public interface IAuthenticationHandler
{
    /// <summary>
    /// Invoked when the authentication process is completed.
    /// </summary>
    /// <param name="account">Account that the user logged in with.</param>
    void AuthenticationCompleted(Account account);
}

/// <summary>
/// Outcome of the authentication process.
/// </summary>
public enum AuthenticationResult
{
    /// <summary>
    /// Complete is 0, the enum's default value, so a result that is never assigned reads as
    /// Complete.
    /// </summary>
    Complete,
    ScoreSharing,
    Name
}
