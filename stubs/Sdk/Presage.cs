// Stand-in for the Presage ad SDK: initializing it does nothing here.
namespace PresageLib
{
    public static class Presage
    {
        public static void Initialize(string apiKey)
        {
        }
    }
}
