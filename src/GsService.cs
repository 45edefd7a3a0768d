namespace App.GsClient
{
    /// <summary>
    /// The single service instance that GsServiceResolver hands out for IGsService.
    /// </summary>
    sealed class GsService : GSClient.IGsService
    {
        public GsService()
        {
            Instance = this;
        }

        // Null until the application has created the service.
        public static GsService Instance { get; private set; }
    }
}
