using UnityEngine;

/// <summary>
/// Keeps skid mark segments in a ring buffer; each segment links to the one it continues from
/// (-1 starts a new mark). The oldest segments are overwritten when it is full.
/// </summary>
public class FxTyreSkidmark : MonoBehaviour
{
    private struct Segment
    {
        public Vector3 Position;
        public Vector3 Normal;
        public float Intensity;
        public int LastIndex;
    }

    private const int MaxMarks = 512;

    private Segment[] _marks = new Segment[MaxMarks];
    private int _nextIndex;
    private int _markCount;

    public int MarkCount
    {
        get { return _markCount; }
    }

    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
    {
        int index = _nextIndex;
        _marks[index].Position = pos;
        _marks[index].Normal = normal;
        _marks[index].Intensity = intensity;
        _marks[index].LastIndex = lastIndex;
        _nextIndex = (_nextIndex + 1) % MaxMarks;
        if (_markCount < MaxMarks)
        {
            _markCount++;
        }
        return index;
    }
}
