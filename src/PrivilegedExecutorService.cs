namespace App.GsClient
{
    /// <summary>
    /// Handed out by the resolver under the name IPriviligedExecutorService.
    /// </summary>
    sealed class PrivilegedExecutorService : GSClient.IPriviligedExecutorService
    {
    }
}
