/*
 * Handles one bonus-level actor. Trigger hits tell PositionFinder to put the actor into success or
 * moving state, and capture its current run blend on success. PositionFinder then calls
 * MoveToTarget each frame while the actor is in success state, which raises that blend and steers
 * the actor toward its slot.
 */
using UnityEngine;

public class ActorCollision : MonoBehaviour
{
    private float turnSpeed = 2.3f;
    private float moveSpeed = 2f;
    private float forward;

    private void Start()
    {
        GetComponent<ActorControllerBase>().ColliderListener.onTriggerEnter += OnTrigger;
    }

    private void OnTrigger(Collider collider)
    {
        if (collider.gameObject.tag == "BonusSuccess")
        {
            PositionFinder.instance.SetSuccesPlayer(gameObject);
            // Starts the local blend from the animator's current value, so the walk to the slot
            // begins at the speed the actor already had.
            forward = GetComponent<ActorControllerBase>().SelectedCharacter.animController
                .GetForward();
        }

        if (collider.gameObject.tag == "MovePoint")
        {
            PositionFinder.instance.SetMovingPlayer(gameObject);
        }
    }

    public void MoveToTarget(Vector3 target)
    {
        // The stop radius is 0.15 units, the same distance PositionFinder uses to mark the actor
        // finished.
        if (Vector3.Distance(target, transform.position) > 0.15f)
        {
            // Adds 0.04 per call, so a blend starting at 0 reaches 1 after 25 frames, and forward
            // speed scales with it.
            forward += 0.04f;
            forward = Mathf.Clamp01(forward);
            GetComponent<ActorControllerBase>().SelectedCharacter.animController.UpdateForward(forward);

            transform.position += transform.forward * moveSpeed * Time.deltaTime * forward;

            Vector3 targetDir = target - transform.position;
            float step = turnSpeed * Time.deltaTime;
            Vector3 newDir = Vector3.RotateTowards(transform.forward, targetDir, step, 0.0f);
            Debug.DrawRay(transform.position, newDir, Color.red);

            // Rotate our transform a step closer to the target.
            transform.rotation = Quaternion.LookRotation(newDir);
            // Keeps only the yaw, so a target above or below the actor never tilts it.
            transform.rotation = Quaternion.Euler(new Vector3(0, transform.eulerAngles.y, 0));
        }
    }

    private void OnTriggerEnter(Collider other)
    {
    }
}
