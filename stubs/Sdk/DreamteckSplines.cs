// Stand-in for Dreamteck Splines' SplineComputer: its points, in the computer's local space, are
// joined by straight lines; percents are measured along the world-space length.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dreamteck.Splines
{
    public class SplineSample
    {
        public Vector3 position;
        public Vector3 direction;
        public double percent;
    }

    public class SplineComputer : MonoBehaviour
    {
        public List<Vector3> points = new List<Vector3>();

        public float CalculateLength()
        {
            float length = 0;
            for (int i = 0; i < points.Count - 1; i++)
            {
                length += SegmentLength(i);
            }
            return length;
        }

        public SplineSample Evaluate(double percent)
        {
            percent = Math.Clamp(percent, 0, 1);
            float target = (float)(percent * CalculateLength());
            float travelled = 0;
            int segment = 0;
            while (segment < points.Count - 2 && target > travelled + SegmentLength(segment))
            {
                travelled += SegmentLength(segment);
                segment++;
            }

            float segmentLength = SegmentLength(segment);
            float t = segmentLength > 0 ? Mathf.Clamp01((target - travelled) / segmentLength) : 0;
            Vector3 localPoint = points[segment] + (points[segment + 1] - points[segment]) * t;
            return new SplineSample
            {
                position = transform.TransformPoint(localPoint),
                direction = SegmentVector(segment).normalized,
                percent = percent
            };
        }

        public SplineSample Project(Vector3 position)
        {
            float length = CalculateLength();
            SplineSample nearest = null;
            float nearestDistance = float.MaxValue;
            float travelled = 0;
            for (int i = 0; i < points.Count - 1; i++)
            {
                Vector3 start = transform.TransformPoint(points[i]);
                Vector3 segment = SegmentVector(i);
                float t = segment.sqrMagnitude > 0
                    ? Mathf.Clamp01(Vector3.Dot(position - start, segment) / segment.sqrMagnitude)
                    : 0;
                Vector3 point = start + segment * t;
                float distance = (position - point).magnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = new SplineSample
                    {
                        position = point,
                        direction = segment.normalized,
                        percent = (travelled + segment.magnitude * t) / length
                    };
                }
                travelled += segment.magnitude;
            }
            return nearest;
        }

        private Vector3 SegmentVector(int index)
        {
            return transform.TransformPoint(points[index + 1]) - transform.TransformPoint(points[index]);
        }

        private float SegmentLength(int index)
        {
            return SegmentVector(index).magnitude;
        }
    }
}
