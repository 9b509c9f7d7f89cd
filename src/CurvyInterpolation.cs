/// <summary>
/// Defines the way interpolation values are calculated between Control Points
/// </summary>
public enum CurvyInterpolation
{
    /// <summary>
    /// Linear interpolation between two Control Points
    /// </summary>
    Linear,
    /// <summary>
    /// Smooth, curving transition between Control Points based on neighbour tangents
    /// </summary>
    CatmulRom,
    /// <summary>
    /// Smooth and tight transition between Control Points using TCB Values
    /// </summary>
    TCB,
    /// <summary>
    /// Smooth transition based on cubic Bezier curves
    /// </summary>
    Bezier

}
