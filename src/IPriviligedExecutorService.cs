namespace GSClient
{
    /// <summary>
    /// The resolver looks this up by the name as spelled here.
    /// </summary>
    public interface IPriviligedExecutorService
    {
    }
}
