/// <summary>
/// Two options, ControlPoint or MinAxis, for defining an initial up.
/// </summary>
public enum CurvyInitialUpDefinition
{
    ControlPoint,
    MinAxis
}
