using UnityEngine;

/// <summary>
/// One point of a lane. LeftPt/RightPt are the points of the same index in the neighbouring
/// lanes, seen in the lane's own direction of travel.
/// </summary>
public class Point : MonoBehaviour
{
    public Point LeftPt;
    public Point RightPt;
    public Lane ParentLane;
    public int Index;
}
