/*
 * Builds a rope from prefab segments joined by CharacterJoints and keeps it swinging. The first
 * segment stays kinematic as the anchor, while the rest are dynamic with built-in gravity off.
 * FixedUpdate applies its own downward force to every segment and pushes the last one sideways
 * every 15 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class RopeSpawn : MonoBehaviour
{
	[SerializeField] private float ropeDistance;
    [SerializeField] private Transform ropeFinishPosition;
	[SerializeField] private List<Rigidbody> rigids = new List<Rigidbody>();
	[SerializeField] private Rigidbody ropePrefab;
	[SerializeField] private Transform startPosition;
	private float forceTime;

	void Start()
	{
		Spawn();
	}

	[ContextMenu("Spawn Rope")]
	void Spawn() {
        foreach (Rigidbody r in rigids) {
            Destroy(r.gameObject);
        }

        rigids.Clear();

        // Half the start-to-finish distance: for 10 units and a segment scale y of 1, ropeDistance
        // is 5 and ropeCount is 6.
        ropeDistance = (ropeFinishPosition.position - startPosition.position).magnitude * 0.5f;
		int ropeCount = (int)(ropeDistance / ropePrefab.transform.localScale.y) + 1;

		for (int i = 0; i < ropeCount; i++)
		{
			Rigidbody spawnObject = Instantiate(ropePrefab);
			spawnObject.transform.SetParent(transform);
			spawnObject.transform.position = startPosition.position;
			// Segments are spaced 2 × scale.y apart, so those 6 segments reach 10 units below the
			// start.
			spawnObject.transform.position -= Vector3.up * ropePrefab.transform.localScale.y * 2 * i;
			rigids.Add(spawnObject);
			spawnObject.isKinematic = true;

			if (i > 0)
			{
				// The segment just added is last, so Count - 2 is the previous one; the prefab
				// must carry a CharacterJoint.
				spawnObject.gameObject.GetComponent<CharacterJoint>().connectedBody = rigids[rigids.Count - 2];
			}
		}

		for (int i = 1; i < rigids.Count; i++)
		{
			rigids[i].isKinematic = false;
			rigids[i].useGravity = false;
		}

		AddForceToRope();
		SetRopeDrags();
	}

	void FixedUpdate()
	{
		foreach (Rigidbody r in rigids)
		{
			// Force mode scales with mass, so each segment accelerates by 9.81 divided by its
			// mass.
			r.AddForce(Vector3.down * 9.81f);
		}

		if (Time.time - forceTime > 15f)
		{
			AddForceToRope();
		}
	}

	void AddForceToRope()
	{
		if (rigids[rigids.Count - 1])
		{
			// The push scales with length: a ropeDistance of 5 gives 60 along +X.
			rigids[rigids.Count - 1].AddForce(Vector3.right * ropeDistance * 12);
			forceTime = Time.time;
		}
	}

	void SetRopeDrags()
	{
		// Lowers drag on the last 30% of segments, capped at the last 7: with 6 segments, indices
		// 4 and 5 lose 0.1 and 0.125; with 30 segments, the loop starts at 23.
		int index = (int)(rigids.Count * 0.7f);

		if (rigids.Count * 0.3f > 7)
		{
			index = rigids.Count - 7;
		}

		for (int i = index; i < rigids.Count; i++)
		{
			rigids[i].drag -= i * 0.025f;
		}
	}
}
