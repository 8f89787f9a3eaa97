/*
 * A lobby figure that shows a player's name in 3D text beside its actor. ResetPlayer hides every
 * character mesh on the actor and clears the name.
 */
using TMPro;
using UnityEngine;

namespace GameUI
{
    public class SearchingPlayer : MonoBehaviour
    {
        public TextMeshPro playerName;
        public ActorControllerBase actor;
        public void SetPlayer(string pName)
        {
            this.playerName.text = pName;
        }

        public void ResetPlayer()
        {
            foreach (var character in actor.characters)
            {
                character.meshRenderer.enabled = false;
            }
            this.playerName.text = "";
        }
    }
}
