namespace GSClient
{
    public interface IGsService
    {
    }
}
