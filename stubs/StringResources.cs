// Stand-in for the program's hidden strings: each id is returned as its text.
namespace App.GsClient
{
    static class StringResources
    {
        public static string GetString(int id)
        {
            return id.ToString();
        }
    }
}
