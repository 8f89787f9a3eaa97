/*
 * Holds a character's animation references and its first child, whose local x position is driven
 * by PositionOffset. ResetPlayer stops that child's Rigidbody, puts it back at the offset with no
 * rotation and turns physics back on. Pressing B triggers ResetPlayer.
 */
using UnityEngine;

public class CharacterBase : MonoBehaviour
{
    public int characterId;
    public AnimController animController;
    public Animator Animator { get; private set; }
    [System.NonSerialized] public GameObject InnerGameObject;

    public SkinnedMeshRenderer meshRenderer;

    private Rigidbody _rigidbody;

    private float _positionOffset;

    public float PositionOffset {
        get => _positionOffset;
        set {
            _positionOffset = value;
            // The setter moves the child at once, so InnerGameObject must be assigned before it
            // runs, as Awake does.
            InnerGameObject.transform.localPosition = Vector3.right * _positionOffset;
        }
    }

    void Awake()
    {
        InnerGameObject = transform.GetChild(0).gameObject;
        // Takes the child's scene x as the starting offset, and the setter then sets its local y
        // and z to 0.
        PositionOffset = InnerGameObject.transform.localPosition.x;
        Animator = GetComponent<Animator>();
        _rigidbody = InnerGameObject.GetComponent<Rigidbody>();
    }

    public void ResetPlayer()
    {
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.angularVelocity = Vector3.zero;
        InnerGameObject.transform.localPosition = Vector3.right * PositionOffset;
        InnerGameObject.transform.localRotation = Quaternion.identity;
        // Clearing isKinematic lets physics move the child again after a reset.
        InnerGameObject.GetComponent<Rigidbody>().isKinematic = false;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            ResetPlayer();
        }
    }
}
