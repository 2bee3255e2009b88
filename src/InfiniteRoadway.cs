/*
 * Adds a fixed four-lane layout to Roadway: lane offsets, lane lookup from a sideways offset, and
 * per-lane NPC top speeds. It also links the roadway to its block and to the roadways before and
 * after it. Lane and GetPoint both go through the first forward lane.
 */
using UnityEngine;
public class InfiniteRoadway : Roadway
{
    public static float LaneWidth = 3.75f;

    /// <summary>
    /// The offsets come out to 5.625, 1.875, -1.875 and -5.625, so index 0 is the largest positive
    /// offset.
    /// </summary>
    public static float[] LaneHorizontals = new float[] { LaneWidth * 1.5f, LaneWidth * 0.5f, LaneWidth * -0.5f, LaneWidth * -1.5f }; // From most inside lane to outside one.

    // One way and two way roadway might be different, so define it separetely.
    public static float NPCSpeedMin = 7.3529f;
    public static float[] LaneOneWayNPCTopSpeedRatios = new float[] { 1f, 1.3f, 1.6f, 1.9f };
    public static float[] LaneTwoWayNPCTopSpeedRatios = new float[] { 1f, 1.6f, 1.6f, 1f };

    public BlockObject ParentBlock;
    public InfiniteRoadway LastRoadway = null;
    public InfiniteRoadway NextRoadway = null;

    public Lane Lane
    {
        get
        {
            return ForwardLanes[0];
        }
    }

    public LanePoint GetPoint(float mileage)
    {
        return ForwardLanes[0].GetPoint(mileage);
    }

    /// <summary>
    /// The ranges are: above 3.75 gives 0, (0, 3.75] gives 1, (-3.75, 0) gives 2, and -3.75 or less
    /// gives 3. For example, 2 gives 1 and -4 gives 3. Exactly 0 matches no branch and returns -1.
    /// </summary>
    public static int GetLaneIndex(float horizontal)
    {
        int idx = -1;
        if (horizontal <= -LaneWidth)
        {
            idx = 3;
        }
        else if (horizontal < 0 && horizontal > -LaneWidth)
        {
            idx = 2;
        }
        else if (horizontal > 0 && horizontal <= LaneWidth)
        {
            idx = 1;
        }
        else if (horizontal > LaneWidth)
        {
            idx = 0;
        }
        return idx;
    }

    /// <summary>
    /// An index outside 0 to 3 returns 0, the centre offset.
    /// </summary>
    public static float GetLaneHorizontal(int laneIndex)
    {
        if (laneIndex >= 0 && laneIndex < LaneHorizontals.Length)
        {
            return LaneHorizontals[laneIndex];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The result is NPCSpeedMin times the lane's ratio. For example, lane 3 gives 7.3529 × 1.9 ≈
    /// 13.97, and an invalid index gives plain NPCSpeedMin.
    /// </summary>
    public static float GetLaneOneWayNPCTopSpeed(int laneIndex)
    {
        float ret = NPCSpeedMin;
        if (laneIndex >= 0 && laneIndex < LaneOneWayNPCTopSpeedRatios.Length)
        {
            ret = NPCSpeedMin * LaneOneWayNPCTopSpeedRatios[laneIndex];
        }
        return ret;
    }
    /// <summary>
    /// The two inner lanes get the higher ratio here. For example, lane 1 gives 7.3529 × 1.6 ≈
    /// 11.76, while lanes 0 and 3 stay at 7.3529.
    /// </summary>
    public static float GetLaneTwoWayNPCTopSpeed(int laneIndex)
    {
        float ret = NPCSpeedMin;
        if (laneIndex >= 0 && laneIndex < LaneTwoWayNPCTopSpeedRatios.Length)
        {
            ret = NPCSpeedMin * LaneTwoWayNPCTopSpeedRatios[laneIndex];
        }
        return ret;
    }
}
