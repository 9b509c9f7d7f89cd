/// <summary>
/// Defines how individual Control Points are oriented
/// </summary>
public enum CurvyOrientation
{
    /// <summary>
    /// No rotation
    /// </summary>
    None,
    /// <summary>
    /// Rotation based on CP tangent
    /// </summary>
    Tangent,
    /// <summary>
    /// Linear Rotation based on CP Rotation value
    /// </summary>
    ControlPoints

}
