/*
 * Loads the daily reward table from a CSV under Utility.AppDataScriptUrl and reads it by row ID.
 * Init must run before GetIDs or GetCfg. Data rows start at index 2, and Key values serve both as
 * column indexes and as dictionary keys.
 */
using System.Collections.Generic;
using Base;

public static class DailyRewardCfg
{
    public enum Key
    {
        ID, RewardType, RewardCount
    }

    private static string ConfigFile = @"Config/DailyReward.csv";
    private static List<List<string>> _content;
    public static void Init()
    {
        _content = CSVHelper.ReadCSVFile(Utility.AppDataScriptUrl + ConfigFile);
    }

    public static List<int> GetIDs()
    {
        List<int> assetIDs = new List<int>();

        for (int i = 2; i < _content.Count; i++)
        {
            int assetID = int.Parse(_content[i][(int)Key.ID]);
            assetIDs.Add(assetID);
        }

        return assetIDs;
    }

    /// <summary>
    /// Returns an empty dictionary when no row has the ID. A non-numeric ID cell reads as 0 through
    /// TryParse here, while GetIDs throws on it.
    /// </summary>
    public static IDictionary<int, object> GetCfg(int assetID)
    {
        IDictionary<int, object> cfg = new Dictionary<int, object>();

        int index = -1;
        for (int i = 2; i < _content.Count; i++)
        {
            int rowID = -1;
            int.TryParse(_content[i][(int)Key.ID], out rowID);

            if (assetID == rowID)
            {
                index = i;
                break;
            }
        }

        if (index >= 0)
        {
            // ID
            cfg[(int)Key.ID] = int.Parse(_content[index][(int)Key.ID]);
            // RewardType
            cfg[(int)Key.RewardType] = int.Parse(_content[index][(int)Key.RewardType]);
            // RewardCount
            cfg[(int)Key.RewardCount] = int.Parse(_content[index][(int)Key.RewardCount]);
        }

        return cfg;
    }
}
