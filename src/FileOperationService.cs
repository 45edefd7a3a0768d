namespace App.GsClient
{
    /// <summary>
    /// Handed out by the resolver under the name IFileOperationService.
    /// </summary>
    sealed class FileOperationService : GSClient.IFileOperationService
    {
    }
}
