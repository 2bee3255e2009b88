using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sampled position along a lane and the lane's direction there.
/// </summary>
public class LanePoint
{
    public Vector3 Position;
    public Vector3 Direction;
}

/// <summary>
/// A polyline lane: its points are its children with a Point component, in sibling order.
/// Lanes of a set are numbered from right to left, like InfiniteRoadway.LaneHorizontals: lane i
/// is on the left of lane i - 1, so lane i's points have RightPt = lane i - 1's point of the same
/// index, and lane i - 1's points have LeftPt = lane i's.
/// </summary>
public class Lane : MonoBehaviour
{
    public Point[] Points;
    public bool EditMode;
    public Roadway ParentRoadway;

    private float _totalLength;
    private float[] _segmentLengths;

    public float TotalLength
    {
        get { return _totalLength; }
    }

    /// <summary>
    /// Collects and measures the points and links them with the previous lane of the same set of
    /// ParentRoadway (the roadway sets ParentRoadway and inits its lanes in order).
    /// </summary>
    public void Init()
    {
        UpdatePoints();

        Lane[] set = System.Array.IndexOf(ParentRoadway.ForwardLanes, this) >= 0 ? ParentRoadway.ForwardLanes : ParentRoadway.BackwardLanes;
        int index = System.Array.IndexOf(set, this);
        if (index <= 0)
        {
            return;
        }
        Lane right = set[index - 1];
        for (int i = 0; i < Points.Length && i < right.Points.Length; ++i)
        {
            Points[i].RightPt = right.Points[i];
            right.Points[i].LeftPt = Points[i];
        }
    }

    /// <summary>
    /// Samples the lane mileage metres from its first point; below 0 gives the first point, past
    /// the end the last one. Positions are read live, so moving the road moves the samples.
    /// </summary>
    public LanePoint GetPoint(float mileage)
    {
        int last = _segmentLengths.Length - 1;
        int segment = 0;
        float rest = Mathf.Max(mileage, 0);
        while (segment < last && rest > _segmentLengths[segment])
        {
            rest -= _segmentLengths[segment];
            segment++;
        }
        Vector3 from = Points[segment].transform.position;
        Vector3 to = Points[segment + 1].transform.position;
        float length = _segmentLengths[segment];
        LanePoint point = new LanePoint();
        point.Position = Vector3.Lerp(from, to, length > 0 ? rest / length : 0);
        point.Direction = (to - from).normalized;
        return point;
    }

    /// <summary>
    /// Adds a point dist beyond the last one, along the last segment.
    /// </summary>
    public void AddForwardPoint(float dist)
    {
        Transform last = Points[Points.Length - 1].transform;
        Vector3 direction = (last.position - Points[Points.Length - 2].transform.position).normalized;
        NewPoint(last.position + direction * dist);
        UpdatePoints();
    }

    /// <summary>
    /// Adds a point dist before the first one, along the first segment; it becomes the first child.
    /// </summary>
    public void AddBackwardPoint(float dist)
    {
        Transform first = Points[0].transform;
        Vector3 direction = (Points[1].transform.position - first.position).normalized;
        NewPoint(first.position - direction * dist).SetSiblingIndex(0);
        UpdatePoints();
    }

    public void DeleteForwardPoint()
    {
        DestroyImmediate(Points[Points.Length - 1].gameObject);
        UpdatePoints();
    }

    public void DeleteBackwardPoint()
    {
        DestroyImmediate(Points[0].gameObject);
        UpdatePoints();
    }

    private Transform NewPoint(Vector3 position)
    {
        GameObject go = new GameObject("Point");
        go.transform.parent = transform;
        go.transform.position = position;
        go.AddComponent<Point>();
        return go.transform;
    }

    private void UpdatePoints()
    {
        List<Point> points = new List<Point>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Point point = transform.GetChild(i).GetComponent<Point>();
            if (point != null)
            {
                point.Index = points.Count;
                point.ParentLane = this;
                points.Add(point);
            }
        }
        Points = points.ToArray();

        _totalLength = 0;
        _segmentLengths = new float[Points.Length > 1 ? Points.Length - 1 : 0];
        for (int i = 0; i < _segmentLengths.Length; ++i)
        {
            _segmentLengths[i] = Vector3.Distance(Points[i].transform.position, Points[i + 1].transform.position);
            _totalLength += _segmentLengths[i];
        }
    }
}
