/*
 * When this body hits anything without a Rigidbody, its velocity is replaced with a fixed bounce
 * of 3 up plus 3 along its own forward.
 */
using UnityEngine;

public class CannonReflect : MonoBehaviour
{
    private Rigidbody rigid;

    void Awake() {
        rigid = GetComponent<Rigidbody>();
    }

    private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.GetComponent<Rigidbody>() == null) {
            rigid.velocity = Vector3.up * 3 + transform.forward * 3;
        }
    }
}
