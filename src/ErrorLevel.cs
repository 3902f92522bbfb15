/// <summary>
/// Severity levels; ErrorLevel_All is 3, which numerically equals Message | Error.
/// </summary>
public enum ErrorLevel
{
    ErrorLevel_Message = 1,
    ErrorLevel_Error = 2,
    ErrorLevel_All = 3,
}
