namespace App.GsClient
{
    /// <summary>
    /// Handed out by the resolver under the name IFileManagerService.
    /// </summary>
    sealed class FileManagerService : GSClient.IFileManagerService
    {
    }
}
