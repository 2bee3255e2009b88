/// <summary>
/// Holds spawn settings: a one-way flag, two intervals, a lane-change time and three speed caps.
/// Clone overwrites each field with another instance's value.
/// </summary>
public class NPCSpawnSetting {
	public bool OneWay = true;
	public float Interval = 50f;
	public float ReverseInterval = 100f;
	public float NpcAIChangeLaneTime = 1.5f;
	public float ReverseSpeedMax = 50f;
	public float NpcTrafficSpeedMax = 50f;
	public float NpcExtRacingSpeedMax = 70f;

	/// <summary>
	/// A null setting throws on the first field read.
	/// </summary>
	public void Clone(NPCSpawnSetting setting) {
		OneWay = setting.OneWay;
		Interval = setting.Interval;
		ReverseInterval = setting.ReverseInterval;
		NpcAIChangeLaneTime = setting.NpcAIChangeLaneTime;
		ReverseSpeedMax = setting.ReverseSpeedMax;
		NpcTrafficSpeedMax = setting.NpcTrafficSpeedMax;
		NpcExtRacingSpeedMax = setting.NpcExtRacingSpeedMax;
	}
}
