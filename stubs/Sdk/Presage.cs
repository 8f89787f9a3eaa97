// Stand-in for the Presage ad SDK: Initialize only keeps the API key.
namespace PresageLib
{
    public static class Presage
    {
        public static string ApiKey { get; private set; }

        public static void Initialize(string apiKey)
        {
            ApiKey = apiKey;
        }

        internal static void Reset()
        {
            ApiKey = null;
        }
    }
}
