/*
 * The three kinds of animation: moving, rotating or scaling.
 */
namespace ToolScripts
{
    public enum AnimationType
    {
        Move,
        Rotate,
        Scale
    }
}
