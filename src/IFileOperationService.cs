namespace GSClient
{
    /// <summary>
    /// Resolved by this exact name, with no namespace attached.
    /// </summary>
    public interface IFileOperationService
    {
    }
}
