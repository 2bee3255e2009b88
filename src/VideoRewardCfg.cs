using System.Collections.Generic;
using Base;

/// <summary>
/// Rewarded-video table read from a CSV (ID, RewardType, RewardCount, Interval); data starts at
/// row 2.
/// </summary>
public static class VideoRewardCfg
{
    private static string ConfigFile = @"Config/VideoReward.csv";
    private static List<List<string>> _content;

    public static void Init()
    {
        _content = CSVHelper.ReadCSVFile(Utility.AppDataScriptUrl + ConfigFile);
    }
}
