/*
 * A [Flags] enum of animation constraints, with None (0) as its only member.
 */
using System;

namespace ToolScripts
{
    [Flags]
    public enum AnimationConstraints
    {
        None = 0
    }
}
