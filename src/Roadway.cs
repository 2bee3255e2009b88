/*
 * Holds a road's forward and backward lanes, built from child objects by name, and edits all lanes
 * together by adding or removing points at either end. Init fills the lane arrays and initialises
 * each lane. The add methods extend every lane, then reconnect each new end point to its left and
 * right neighbours by following the links of the adjacent point. Forward and backward lanes run
 * opposite ways, so extending the far end adds forward points to forward lanes and backward points
 * to backward lanes; the near end does the reverse.
 */
using UnityEngine;

public class Roadway : MonoBehaviour
{
    public Lane[] ForwardLanes;
    public Lane[] BackwardLanes;

    public bool EditMode = false;

    private Transform _transform;

    /// <summary>
    /// Length of the first forward lane, so at least one forward lane must exist.
    /// </summary>
    public float TotalMileage
    {
        get { return ForwardLanes[0].TotalLength; }
    }

    public void Init()
    {
        UpdateLanes();
    }

    /// <summary>
    /// Points are added dist units apart.
    /// </summary>
    public void AddForwardLanePoint(float dist = 5)
    {
        // Each lane must have at least two points for the link step below.
        for (int i = 0; i < ForwardLanes.Length; i++)
        {
            ForwardLanes[i].AddForwardPoint(dist);
        }

        for (int i = 0; i < BackwardLanes.Length; i++)
        {
            BackwardLanes[i].AddBackwardPoint(dist);
        }

        // 更新端点连接
        for (int i = 0; i < ForwardLanes.Length; i++)
        {
            // The new end point links one index past where the previous point links, so a link to
            // a neighbour's old end, e.g. index 7, moves to index 8, that neighbour's new end.
            Lane thisLane = ForwardLanes[i];
            Point point = thisLane.Points[thisLane.Points.Length - 1]; // 端点
            Point prePoint = thisLane.Points[thisLane.Points.Length - 2]; // 前一个点

            if (prePoint.LeftPt != null)
                point.LeftPt = prePoint.LeftPt.ParentLane.Points[prePoint.LeftPt.Index + 1];

            if (prePoint.RightPt != null)
                point.RightPt = prePoint.RightPt.ParentLane.Points[prePoint.RightPt.Index + 1];
        }

        for (int i = 0; i < BackwardLanes.Length; i++)
        {
            // Backward lanes got their new point at index 0, so it links to the first point of
            // whichever lane the second point's neighbour belongs to.
            Lane thisLane = BackwardLanes[i];
            Point point = thisLane.Points[0]; // 端点
            Point prePoint = thisLane.Points[1]; // 前一个点

            if (prePoint.LeftPt != null)
                point.LeftPt = prePoint.LeftPt.ParentLane.Points[0];

            if (prePoint.RightPt != null)
                point.RightPt = prePoint.RightPt.ParentLane.Points[0];
        }
    }

    /// <summary>
    /// Removes the far-end point from every lane; neighbour links are not rebuilt here.
    /// </summary>
    public void DeleteForwardLanePoint()
    {
        for (int i = 0; i < ForwardLanes.Length; i++)
        {
            ForwardLanes[i].DeleteForwardPoint();
        }

        for (int i = 0; i < BackwardLanes.Length; i++)
        {
            BackwardLanes[i].DeleteBackwardPoint();
        }
    }

    /// <summary>
    /// Mirror of AddForwardLanePoint for the road's near end.
    /// </summary>
    public void AddBackwardLanePoint(float dist = 5)
    {
        // Forward lanes gain a point at the start and backward lanes at the end, the opposite of
        // AddForwardLanePoint.
        for (int i = 0; i < ForwardLanes.Length; i++)
        {
            ForwardLanes[i].AddBackwardPoint(dist);
        }

        for (int i = 0; i < BackwardLanes.Length; i++)
        {
            BackwardLanes[i].AddForwardPoint(dist);
        }

        // 更新端点连接
        for (int i = 0; i < ForwardLanes.Length; i++)
        {
            // The new first point links to the first point of each lane that the old first point,
            // now at index 1, links to.
            Lane thisLane = ForwardLanes[i];
            Point point = thisLane.Points[0];
            Point nextPoint = thisLane.Points[1];

            if (nextPoint.LeftPt != null)
                point.LeftPt = nextPoint.LeftPt.ParentLane.Points[0];

            if (nextPoint.RightPt != null)
                point.RightPt = nextPoint.RightPt.ParentLane.Points[0];
        }

        for (int i = 0; i < BackwardLanes.Length; i++)
        {
            Lane thisLane = BackwardLanes[i];
            Point point = thisLane.Points[thisLane.Points.Length - 1];
            Point prePoint = thisLane.Points[thisLane.Points.Length - 2];

            if (prePoint.LeftPt != null)
                point.LeftPt = prePoint.LeftPt.ParentLane.Points[prePoint.LeftPt.Index + 1];

            if (prePoint.RightPt != null)
                point.RightPt = prePoint.RightPt.ParentLane.Points[prePoint.RightPt.Index + 1];
        }
    }

    /// <summary>
    /// Removes the near-end point from every lane.
    /// </summary>
    public void DeleteBackwardLanePoint()
    {
        for (int i = 0; i < ForwardLanes.Length; i++)
        {
            ForwardLanes[i].DeleteBackwardPoint();
        }

        for (int i = 0; i < BackwardLanes.Length; i++)
        {
            BackwardLanes[i].DeleteForwardPoint();
        }
    }

    /// <summary>
    /// GetComponentsInChildren finds lanes at any depth, not only those in the lane arrays.
    /// </summary>
    public void SetEditMode(bool on)
    {
        if (null == _transform)
            _transform = transform;

        EditMode = on;

        Lane[] lanes = _transform.GetComponentsInChildren<Lane>();

        for (int i = 0; i < lanes.Length; i++)
        {
            lanes[i].EditMode = EditMode;
        }
    }

    /// <summary>
    /// A child counts as a lane when its name splits into three '_' parts and starts with
    /// Forward_Lane_ or Backward_Lane_. Lanes are then looked up as _0 up to count minus one, so
    /// numbering must start at 0 with no gaps, or Find returns null and GetComponent throws.
    /// Example: Forward_Lane_0 and Forward_Lane_1 give a two-lane array.
    /// </summary>
    private void UpdateLanes()
    {
        if (null == _transform)
            _transform = transform;

        int forwardCount = 0;
        int backwardCount = 0;
        for (int i = 0; i < _transform.childCount; i++)
        {
            Transform child = _transform.GetChild(i);
            string[] strs = child.name.Split('_');

            if (strs.Length == 3)
            {
                if (child.name.StartsWith("Forward_Lane_"))
                {
                    forwardCount++;
                }
                else if (child.name.StartsWith("Backward_Lane_"))
                {
                    backwardCount++;
                }
            }
        }

        ForwardLanes = new Lane[forwardCount];
        for (int i = 0; i < forwardCount; i++)
        {
            ForwardLanes[i] = _transform.Find("Forward_Lane_" + i).GetComponent<Lane>();
            ForwardLanes[i].ParentRoadway = this;
            ForwardLanes[i].Init();
        }

        BackwardLanes = new Lane[backwardCount];
        for (int i = 0; i < backwardCount; i++)
        {
            BackwardLanes[i] = _transform.Find("Backward_Lane_" + i).GetComponent<Lane>();
            BackwardLanes[i].ParentRoadway = this;
            BackwardLanes[i].Init();
        }
    }
}
