/*
 * Supplies a zipline's travel vector, finish minus start with its full length, and its speed, 4
 * units per second by default.
 */
using UnityEngine;

public class ZiplineData : MonoBehaviour
{
    [SerializeField] private Transform startPosition;
    [SerializeField] private Transform finishPosition;
    [SerializeField] private float speed = 4.0f;

    public Vector3 GetZiplineDirection()
    {
        return finishPosition.position - startPosition.position;
    }

    public float GetZiplineSpeed()
    {
        return speed;
    }
}
