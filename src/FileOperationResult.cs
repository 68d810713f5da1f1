/// <summary>
/// Used by some related save manager methods.
/// </summary>
public enum FileOperationResult
{
    /// <summary>
    /// NoData is 0, so an unassigned result reads as NoData rather than Failed.
    /// </summary>
    NoData, Succeed, Failed
}
