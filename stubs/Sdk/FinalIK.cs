// Stand-in for Final IK's RagdollUtility: enabling and disabling the ragdoll only sets a flag.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class RagdollUtility : MonoBehaviour
    {
        public bool isRagdoll;

        public void EnableRagdoll()
        {
            isRagdoll = true;
        }

        public void DisableRagdoll()
        {
            isRagdoll = false;
        }
    }
}
