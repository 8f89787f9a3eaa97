/*
 * Integer constants for character types; Character_0 has id 0.
 */
namespace DataScripts
{
    public static class CharacterType
    {
        public const int Character_0 = 0;
    }
}
