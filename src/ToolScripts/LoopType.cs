/*
 * How an animation repeats: once, looping, or back and forth.
 */
namespace ToolScripts
{
    public enum LoopType
    {
        Once,
        Loop,
        PingPong
    }
}
