/// <summary>
/// Determines the way the spline is orientated
/// </summary>
public enum CurvyOrientationSwirl
{
    /// <summary>
    /// No rotation
    /// </summary>
    None,
    /// <summary>
    /// Rotation between two CPs
    /// </summary>
    Segment,
    /// <summary>
    /// Rotation along the entire Spline
    /// </summary>
    Spline
}
