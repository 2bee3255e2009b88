using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A moving object on the road: speed, mileage, lane changes and collision detection. Its motion
/// is driven by OnIdle, which the owner calls every frame while the object has started.
/// Roadway horizontals are measured in the roadway's frame: positive is to the right of the
/// roadway's forward direction, and lane index 0 (InfiniteRoadway.LaneHorizontals) is the
/// rightmost lane.
/// </summary>
public class DynamicObject : MonoBehaviour
{
    public class AttributeState
    {
        public float SpeedMax;
        public float SpeedMin;
        public float Handling;
        public float Acceleration;
        public float Deceleration;
    }

    public class StatusState
    {
        public float Speed;
        public float DeltaSpeed;
        public int Gear;
        public float RoadwayHorizontal;
        public int RoadwayLaneIndex;
        public float RoadwayMileage;
        public float RunMileage;
        public float RunElapsedTime;
    }

    public class InputState
    {
        public float Front;
        public float Back;
        public float Steer;
    }

    /// <summary>
    /// A box in world space.
    /// </summary>
    public struct CastRegion
    {
        public Vector3 Center;
        public Vector3 HalfExtents;
        public Quaternion Orientation;
    }

    public static string[] PhysicsCastLayerNames = new string[] { "Car", "Player", "MarkPoint", "Default" };

    public int UID;
    public bool IsPlayer;
    public bool IsStart;
    public bool Reverse;
    public bool LaneChanging;
    public Transform ThisTransform;
    public Collider ThisCollider;
    // Taken when the model is assembled, with the car at the origin and unrotated, so it is read
    // as the car's local box.
    public Bounds ObjBounds;
    public AttributeState CurAttribute = new AttributeState();
    public StatusState CurStatus = new StatusState();
    public InputState CurInput = new InputState();

    protected float _horizontalLeft;
    protected float _horizontalRight;

    private const int StartLaneIndex = 1;
    private const float DetectMargin = 0.1f;

    private InfiniteRoadway _roadway;
    private bool _detection = true;
    // Objects touched in the last detection, so each contact raises its event once.
    private HashSet<Object> _contacts = new HashSet<Object>();
    private HashSet<Object> _touching = new HashSet<Object>();

    public virtual void OnIdle()
    {
        float dt = Time.deltaTime;
        float speed = Mathf.Clamp(CurStatus.Speed + (CurAttribute.Acceleration - CurAttribute.Deceleration) * dt, CurAttribute.SpeedMin, CurAttribute.SpeedMax);
        CurStatus.DeltaSpeed = speed - CurStatus.Speed;
        CurStatus.Speed = speed;
        float distance = speed * dt;
        CurStatus.RunMileage += distance;
        CurStatus.RunElapsedTime += dt;

        if (_roadway == null)
        {
            return;
        }

        MoveAlongRoadway(distance);
        MoveAcrossLanes(dt);
        PlaceOnRoadway();

        if (_detection)
        {
            Detect(distance);
        }
    }

    public virtual void Play()
    {
        IsStart = true;
    }

    public virtual void Pause()
    {
        IsStart = false;
    }

    public virtual void Continue()
    {
        IsStart = true;
    }

    /// <summary>
    /// Back to the start: lowest speed, no mileage, on the first block's roadway (if any) in the
    /// start lane and placed there, stopped, detection on.
    /// </summary>
    public virtual void Reset()
    {
        CurStatus.Speed = CurAttribute.SpeedMin;
        CurStatus.DeltaSpeed = 0;
        CurStatus.Gear = 0;
        CurStatus.RoadwayMileage = 0;
        CurStatus.RunMileage = 0;
        CurStatus.RunElapsedTime = 0;
        CurAttribute.Acceleration = 0;
        CurAttribute.Deceleration = 0;
        CurInput.Front = 0;
        CurInput.Back = 0;
        CurInput.Steer = 0;
        LaneChanging = false;

        List<BlockObject> blocks = AreaManager.Instance.UsingBlocks;
        _roadway = blocks.Count > 0 ? blocks[0].Roadway : null;
        float[] lanes = InfiniteRoadway.LaneHorizontals;
        CurStatus.RoadwayLaneIndex = StartLaneIndex;
        CurStatus.RoadwayHorizontal = lanes[StartLaneIndex];
        _horizontalRight = lanes[0];
        _horizontalLeft = lanes[lanes.Length - 1];

        IsStart = false;
        ToggleDetection(true);
        if (_roadway != null)
        {
            PlaceOnRoadway();
        }
    }

    /// <summary>
    /// Targets the next lane to the left (the next higher index), if there is one.
    /// </summary>
    public virtual void TurnLeftLane()
    {
        if (CurStatus.RoadwayLaneIndex + 1 <= InfiniteRoadway.LaneHorizontals.Length - 1)
        {
            CurStatus.RoadwayLaneIndex++;
            LaneChanging = true;
        }
    }

    public virtual void TurnRightLane()
    {
        if (CurStatus.RoadwayLaneIndex - 1 >= 0)
        {
            CurStatus.RoadwayLaneIndex--;
            LaneChanging = true;
        }
    }

    /// <summary>
    /// Gives up the change: the target becomes the lane nearest to where the car is now.
    /// </summary>
    public virtual void StopTurnLane()
    {
        float[] lanes = InfiniteRoadway.LaneHorizontals;
        int nearest = 0;
        for (int i = 1; i < lanes.Length; ++i)
        {
            if (Mathf.Abs(lanes[i] - CurStatus.RoadwayHorizontal) < Mathf.Abs(lanes[nearest] - CurStatus.RoadwayHorizontal))
            {
                nearest = i;
            }
        }
        CurStatus.RoadwayLaneIndex = nearest;
    }

    public virtual void OnTurnLaneEnd()
    {
    }

    public void ToggleDetection(bool on)
    {
        _detection = on;
        // A contact still there when detection comes back counts as a new one.
        _contacts.Clear();
    }

    public void ToggleCollision(bool on)
    {
        ThisCollider.enabled = on;
    }

    /// <summary>
    /// The region beside the player, placed from its road position. x and width are in lane
    /// widths: x = ±0.9, width 0.2 covers the near side of the adjacent lane only.
    /// </summary>
    public void CalcPlayerRegionX(float x, out CastRegion region, float width)
    {
        LanePoint point = _roadway.GetPoint(CurStatus.RoadwayMileage);
        Quaternion rotation = Quaternion.LookRotation(point.Direction);
        Vector3 position = point.Position + rotation * Vector3.right * CurStatus.RoadwayHorizontal;
        CalcRegion(position, rotation, x, width, out region);
    }

    /// <summary>
    /// The region beside the car (negative x to its left), as long as the car; x and width are in
    /// lane widths.
    /// </summary>
    public void CalcRegionX(float x, out CastRegion region, float width)
    {
        CalcRegion(ThisTransform.position, ThisTransform.rotation, x, width, out region);
    }

    public List<RaycastHit> DetectRegion(CastRegion region, string[] layerNames)
    {
        RaycastHit[] hits = Physics.BoxCastAll(region.Center, region.HalfExtents, region.Orientation * Vector3.forward, region.Orientation, 0, LayerMask.GetMask(layerNames));
        List<RaycastHit> result = new List<RaycastHit>();
        for (int i = 0; i < hits.Length; ++i)
        {
            if (!IsOwn(hits[i].transform))
            {
                result.Add(hits[i]);
            }
        }
        return result;
    }

    private void CalcRegion(Vector3 position, Quaternion rotation, float x, float width, out CastRegion region)
    {
        float laneWidth = InfiniteRoadway.LaneWidth;
        Vector3 local = ObjBounds.center + new Vector3(x * laneWidth, 0, 0);
        region.Center = position + rotation * local;
        region.HalfExtents = new Vector3(width * laneWidth * 0.5f, ObjBounds.extents.y, ObjBounds.extents.z);
        region.Orientation = rotation;
    }

    private void PlaceOnRoadway()
    {
        LanePoint point = _roadway.GetPoint(CurStatus.RoadwayMileage);
        Vector3 right = Quaternion.LookRotation(point.Direction) * Vector3.right;
        Vector3 position = point.Position;
        if (IsPlayer && AreaManager.Instance.AreaRoot != null)
        {
            // The world is shifted so that the player's sample point becomes the origin.
            AreaManager.Instance.OnPlayerSamplePointUpdate(point);
            position = Vector3.zero;
        }
        ThisTransform.position = position + right * CurStatus.RoadwayHorizontal;
        ThisTransform.rotation = Quaternion.LookRotation(Reverse ? -point.Direction : point.Direction);
    }

    private void MoveAlongRoadway(float distance)
    {
        if (!Reverse)
        {
            CurStatus.RoadwayMileage += distance;
            // Past the end the rest carries onto the next roadway; with none the car waits at the end.
            while (CurStatus.RoadwayMileage > _roadway.TotalMileage && _roadway.NextRoadway != null)
            {
                InfiniteRoadway left = _roadway;
                CurStatus.RoadwayMileage -= left.TotalMileage;
                _roadway = left.NextRoadway;
                AreaManager.Instance.OnOutOfRoadway(UID, left);
            }
            CurStatus.RoadwayMileage = Mathf.Min(CurStatus.RoadwayMileage, _roadway.TotalMileage);
        }
        else
        {
            // A reverse car runs its roadway toward lower mileage, onto the roadway before it.
            CurStatus.RoadwayMileage -= distance;
            while (CurStatus.RoadwayMileage < 0 && _roadway.LastRoadway != null)
            {
                InfiniteRoadway left = _roadway;
                _roadway = left.LastRoadway;
                CurStatus.RoadwayMileage += _roadway.TotalMileage;
                AreaManager.Instance.OnOutOfRoadway(UID, left);
            }
            CurStatus.RoadwayMileage = Mathf.Max(CurStatus.RoadwayMileage, 0);
        }
    }

    private void MoveAcrossLanes(float dt)
    {
        if (!LaneChanging)
        {
            return;
        }
        float target = InfiniteRoadway.LaneHorizontals[CurStatus.RoadwayLaneIndex];
        float step = CurAttribute.Handling * InfiniteRoadway.LaneWidth * dt;
        float horizontal = CurStatus.RoadwayHorizontal;
        if (Mathf.Abs(target - horizontal) <= step)
        {
            CurStatus.RoadwayHorizontal = target;
            LaneChanging = false;
            OnTurnLaneEnd();
        }
        else
        {
            CurStatus.RoadwayHorizontal = horizontal + (target > horizontal ? step : -step);
        }
    }

    /// <summary>
    /// Casts the car's box forward over this frame's travel plus a margin and raises the car's
    /// impact events for objects newly touched.
    /// </summary>
    private void Detect(float distance)
    {
        Car car = this as Car;
        if (car == null)
        {
            return;
        }
        Quaternion rotation = ThisTransform.rotation;
        Vector3 center = ThisTransform.position + rotation * ObjBounds.center;
        RaycastHit[] hits = Physics.BoxCastAll(center, ObjBounds.extents, ThisTransform.forward, rotation, distance + DetectMargin, LayerMask.GetMask(PhysicsCastLayerNames));

        _touching.Clear();
        for (int i = 0; i < hits.Length; ++i)
        {
            Transform hitTransform = hits[i].transform;
            if (IsOwn(hitTransform))
            {
                continue;
            }
            PassPoint passPoint = FindInParents<PassPoint>(hitTransform);
            Car otherCar = passPoint == null ? FindInParents<Car>(hitTransform) : null;
            Object key = passPoint != null ? (Object)passPoint : otherCar != null ? (Object)otherCar : hitTransform.gameObject;
            if (!_touching.Add(key) || _contacts.Contains(key))
            {
                continue;
            }
            if (passPoint != null)
            {
                if (car.ImpactPassPointEvent != null)
                {
                    car.ImpactPassPointEvent(passPoint.Info);
                }
            }
            else if (otherCar != null)
            {
                if (car.ImpactCarEvent != null)
                {
                    car.ImpactCarEvent(otherCar);
                }
            }
            else if (car.ImpactOtherEvent != null)
            {
                car.ImpactOtherEvent(hitTransform);
            }
        }
        HashSet<Object> last = _contacts;
        _contacts = _touching;
        _touching = last;
    }

    private bool IsOwn(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            if (t == ThisTransform)
            {
                return true;
            }
        }
        return false;
    }

    private static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
