/// <summary>
/// How a color is applied.
/// </summary>
internal enum ColorMode
{
    /// <summary>
    /// None is 0, so an unassigned ColorMode field defaults to None.
    /// </summary>
    None,
    Base,
    Highlight
}
