using System.Collections.Generic;
using Base;

/// <summary>
/// Store table read from a CSV; data starts at row 2. Each row is one in-app product that gives
/// Quantity of CurrencyType for Price in PriceType (both currency types are
/// PlayerArchive.CurrencyType values).
/// </summary>
public static class StoreCfg
{
    public enum Key
    {
        ID, CurrencyType, Price, PriceType, SkuID, Quantity
    }

    private static string ConfigFile = @"Config/Store.csv";
    private static List<List<string>> _content;

    public static void Init()
    {
        _content = CSVHelper.ReadCSVFile(Utility.AppDataScriptUrl + ConfigFile);
    }

    public static List<int> GetIDs()
    {
        List<int> ids = new List<int>();
        for (int i = 2; i < _content.Count; i++)
        {
            ids.Add(int.Parse(_content[i][(int)Key.ID]));
        }

        return ids;
    }

    /// <summary>
    /// An unknown id returns an empty dictionary.
    /// </summary>
    public static IDictionary<int, object> GetCfg(int id)
    {
        IDictionary<int, object> cfg = new Dictionary<int, object>();
        for (int i = 2; i < _content.Count; i++)
        {
            List<string> row = _content[i];
            if (int.Parse(row[(int)Key.ID]) == id)
            {
                cfg[(int)Key.ID] = id;
                cfg[(int)Key.CurrencyType] = int.Parse(row[(int)Key.CurrencyType]);
                cfg[(int)Key.Price] = int.Parse(row[(int)Key.Price]);
                cfg[(int)Key.PriceType] = int.Parse(row[(int)Key.PriceType]);
                cfg[(int)Key.SkuID] = row[(int)Key.SkuID];
                cfg[(int)Key.Quantity] = int.Parse(row[(int)Key.Quantity]);
                break;
            }
        }

        return cfg;
    }

    /// <summary>
    /// The SKU of the first row of that currency type whose Quantity covers hasCount, with its
    /// Price as needCount; string.Empty and 0 when no row does.
    /// </summary>
    public static string GetSkuIDWithStoreCount(int currencyType, int hasCount, out int needCount)
    {
        for (int i = 2; i < _content.Count; i++)
        {
            List<string> row = _content[i];
            if (int.Parse(row[(int)Key.CurrencyType]) == currencyType && int.Parse(row[(int)Key.Quantity]) >= hasCount)
            {
                needCount = int.Parse(row[(int)Key.Price]);
                return row[(int)Key.SkuID];
            }
        }

        needCount = 0;
        return string.Empty;
    }
}
