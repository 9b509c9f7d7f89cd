/// <summary>
/// Determines how to handle a position out of [0..1]
/// </summary>
public enum CurvyClamping
{
    /// <summary>
    /// Clamp position to [0..1]
    /// </summary>
    Clamp,
    /// <summary>
    /// A value greater than 1 brings the position back to 0 and vice versa
    /// </summary>
    Loop,
    /// <summary>
    /// A value greater than 1 goes back towards 0 and while a negative value moves towards 1.
    /// </summary>
    PingPong

}
