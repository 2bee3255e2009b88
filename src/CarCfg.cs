/*
 * Reads the car table from a cached CSV and turns one row at a time into a dictionary keyed by the
 * Key enum. Init must run first: it loads the rows and keeps the configs of the first and last
 * listed cars, which GetRating uses as the low and high ends of its scale. GetPlayerCarSetting
 * combines a car's config with a saved CarArchive to build a player CarSetting, while
 * GetNPCCarSetting uses fixed values. Data rows start at index 2, and list cells are
 * '|'-separated.
 */
using UnityEngine;
using System.Collections.Generic;
using Base;

public static class CarCfg
{
    /// <summary>
    /// Member order matches the CSV column order: each member's int value is both the column index
    /// GetCfg reads and the key it stores in the returned dictionary.
    /// </summary>
    public enum Key
    {
        AssetID, AssetName, Desc, UnlockPlayerLevel, UnlockCurrencyType, UnlockCurrencyCount,
        BuyCurrencyType, BuyCurrencyCount, PaintColor, PaintColor_CurrencyType, PaintColor_CurrencyCount,
        Power, Power_CurrencyType, Power_CurrencyCount, TopSpeed, TopSpeed_CurrencyType, TopSpeed_CurrencyCount,
        Brake, Brake_CurrencyType, Brake_CurrencyCount
    }

    public enum CarType { Common1 }

    private static string ConfigFile = @"Config/Car.csv";

    public static float AttributeLimit_Power = 800.0f;
    public static float AttributeLimit_TopSpeed = 75.0f;
    public static float AttributeLimit_Brake = 16000.0f;

    /// <summary>
    /// Set by Init from the first and last data rows; GetRating reads them as its scale bounds, so
    /// it fails if Init has not run.
    /// </summary>
    private static IDictionary<int, object> _firstCarCfg;
    private static IDictionary<int, object> _lastCarCfg;

    /// <summary>
    /// Rows of cells from CSVHelper; every reader here skips rows 0 and 1 and starts at row 2.
    /// </summary>
    private static List<List<string>> _content;
    public static void Init()
    {
        _content = CSVHelper.ReadCSVCache(ConfigFile);

        // Needs at least one data row, or assetIDs[0] throws. With a single row, the first and
        // last configs are the same car.
        List<int> assetIDs = GetAssetIDs();
        _firstCarCfg = GetCfg(assetIDs[0]);
        _lastCarCfg = GetCfg(assetIDs[assetIDs.Count - 1]);
    }

    /// <summary>
    /// Returns an empty dictionary, not null, when no row matches, and callers test Count. Linear
    /// scan for the first matching row, so with duplicate ids the earlier row wins. The fields are
    /// read with int.Parse, so a malformed number in the matched row throws.
    /// </summary>
    public static IDictionary<int, object> GetCfg(int assetID)
    {
        IDictionary<int, object> cfg = new Dictionary<int, object>();

        int index = -1;
        for (int i = 2; i < _content.Count; i++)
        {
            int rowAssetID = -1;
            // TryParse overwrites the -1 start value and leaves 0 when the cell does not parse, so
            // such a row can match assetID 0.
            int.TryParse(_content[i][(int)Key.AssetID], out rowAssetID);

            if (assetID == rowAssetID)
            {
                index = i;
                break;
            }
        }

        // Scalar columns are parsed directly. Each list column below is split on '|' with empty
        // pieces dropped, so a trailing '|' or an empty cell gives a shorter or empty list.
        if (index >= 0)
        {
            // AssetID
            cfg[(int)Key.AssetID] = int.Parse(_content[index][(int)Key.AssetID]);
            // AssetName
            cfg[(int)Key.AssetName] = _content[index][(int)Key.AssetName];
            // Desc
            cfg[(int)Key.Desc] = _content[index][(int)Key.Desc];
            // UnlockPlayerLevel
            cfg[(int)Key.UnlockPlayerLevel] = int.Parse(_content[index][(int)Key.UnlockPlayerLevel]);
            // UnlockCurrencyType
            cfg[(int)Key.UnlockCurrencyType] = int.Parse(_content[index][(int)Key.UnlockCurrencyType]);
            // UnlockCurrencyCount
            cfg[(int)Key.UnlockCurrencyCount] = int.Parse(_content[index][(int)Key.UnlockCurrencyCount]);
            // BuyCurrencyType
            cfg[(int)Key.BuyCurrencyType] = int.Parse(_content[index][(int)Key.BuyCurrencyType]);
            // BuyCurrencyCount
            cfg[(int)Key.BuyCurrencyCount] = int.Parse(_content[index][(int)Key.BuyCurrencyCount]);
            // PaintColor
            List<Color> paintColors = new List<Color>();
            string paintColorsCell = _content[index][(int)Key.PaintColor];
            // Each color item is 'r-g-b' with channels from 0 to 255 and alpha fixed at 1; for
            // example '255-128-0' becomes (1.0, 0.502, 0.0, 1.0).
            string[] paintColorsItems = paintColorsCell.Split(new char[] { '|' });
            for (int j = 0; j < paintColorsItems.Length; j++)
            {
                if (!string.IsNullOrEmpty(paintColorsItems[j]))
                {
                    string[] paintColor = paintColorsItems[j].Split(new char[] { '-' });
                    paintColors.Add(new Color((int.Parse(paintColor[0]) / 255.0f), (int.Parse(paintColor[1]) / 255.0f), (int.Parse(paintColor[2]) / 255.0f), 1.0f));
                }
            }
            cfg[(int)Key.PaintColor] = paintColors;
            // PaintColor_CurrencyType
            cfg[(int)Key.PaintColor_CurrencyType] = int.Parse(_content[index][(int)Key.PaintColor_CurrencyType]);
            // PaintColor_CurrencyCount
            cfg[(int)Key.PaintColor_CurrencyCount] = int.Parse(_content[index][(int)Key.PaintColor_CurrencyCount]);
            // Power
            List<int> power = new List<int>();
            // Power, TopSpeed and Brake hold one value per upgrade level, lowest first. Their
            // CurrencyType and CurrencyCount lists are parsed from their own cells, so each list's
            // length follows its own cell.
            string powerCell = _content[index][(int)Key.Power];
            string[] powerItems = powerCell.Split(new char[] { '|' });
            for (int j = 0; j < powerItems.Length; j++)
            {
                if (!string.IsNullOrEmpty(powerItems[j]))
                {
                    power.Add(int.Parse(powerItems[j]));
                }
            }
            cfg[(int)Key.Power] = power;
            // Power_CurrencyType
            List<int> power_CurrencyType = new List<int>();
            string power_CurrencyTypeCell = _content[index][(int)Key.Power_CurrencyType];
            string[] power_CurrencyTypeItems = power_CurrencyTypeCell.Split(new char[] { '|' });
            for (int j = 0; j < power_CurrencyTypeItems.Length; j++)
            {
                if (!string.IsNullOrEmpty(power_CurrencyTypeItems[j]))
                {
                    power_CurrencyType.Add(int.Parse(power_CurrencyTypeItems[j]));
                }
            }
            cfg[(int)Key.Power_CurrencyType] = power_CurrencyType;
            // Power_CurrencyCount
            List<int> power_CurrencyCount = new List<int>();
            string power_CurrencyCountCell = _content[index][(int)Key.Power_CurrencyCount];
            string[] power_CurrencyCountItems = power_CurrencyCountCell.Split(new char[] { '|' });
            for (int j = 0; j < power_CurrencyCountItems.Length; j++)
            {
                if (!string.IsNullOrEmpty(power_CurrencyCountItems[j]))
                {
                    power_CurrencyCount.Add(int.Parse(power_CurrencyCountItems[j]));
                }
            }
            cfg[(int)Key.Power_CurrencyCount] = power_CurrencyCount;
            // TopSpeed
            List<float> topSpeed = new List<float>();
            string topSpeedCell = _content[index][(int)Key.TopSpeed];
            string[] topSpeedItems = topSpeedCell.Split(new char[] { '|' });
            for (int j = 0; j < topSpeedItems.Length; j++)
            {
                if (!string.IsNullOrEmpty(topSpeedItems[j]))
                {
                    // Top speed levels are parsed as floats, with a '.' decimal point whatever the
                    // device's locale. The other levels are ints.
                    topSpeed.Add(float.Parse(topSpeedItems[j], System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            cfg[(int)Key.TopSpeed] = topSpeed;
            // TopSpeed_CurrencyType
            List<int> topSpeed_CurrencyType = new List<int>();
            string topSpeed_CurrencyTypeCell = _content[index][(int)Key.TopSpeed_CurrencyType];
            string[] topSpeed_CurrencyTypeItems = topSpeed_CurrencyTypeCell.Split(new char[] { '|' });
            for (int j = 0; j < topSpeed_CurrencyTypeItems.Length; j++)
            {
                if (!string.IsNullOrEmpty(topSpeed_CurrencyTypeItems[j]))
                {
                    topSpeed_CurrencyType.Add(int.Parse(topSpeed_CurrencyTypeItems[j]));
                }
            }
            cfg[(int)Key.TopSpeed_CurrencyType] = topSpeed_CurrencyType;
            // TopSpeed_CurrencyCount
            List<int> topSpeed_CurrencyCount = new List<int>();
            string topSpeed_CurrencyCountCell = _content[index][(int)Key.TopSpeed_CurrencyCount];
            string[] topSpeed_CurrencyCountItems = topSpeed_CurrencyCountCell.Split(new char[] { '|' });
            for (int j = 0; j < topSpeed_CurrencyCountItems.Length; j++)
            {
                if (!string.IsNullOrEmpty(topSpeed_CurrencyCountItems[j]))
                {
                    topSpeed_CurrencyCount.Add(int.Parse(topSpeed_CurrencyCountItems[j]));
                }
            }
            cfg[(int)Key.TopSpeed_CurrencyCount] = topSpeed_CurrencyCount;
            // Brake
            List<int> brake = new List<int>();
            string brakeCell = _content[index][(int)Key.Brake];
            string[] brakeItems = brakeCell.Split(new char[] { '|' });
            for (int j = 0; j < brakeItems.Length; j++)
            {
                if (!string.IsNullOrEmpty(brakeItems[j]))
                {
                    brake.Add(int.Parse(brakeItems[j]));
                }
            }
            cfg[(int)Key.Brake] = brake;
            // Brake_CurrencyType
            List<int> brake_CurrencyType = new List<int>();
            string brake_CurrencyTypeCell = _content[index][(int)Key.Brake_CurrencyType];
            string[] brake_CurrencyTypeItems = brake_CurrencyTypeCell.Split(new char[] { '|' });
            for (int j = 0; j < brake_CurrencyTypeItems.Length; j++)
            {
                if (!string.IsNullOrEmpty(brake_CurrencyTypeItems[j]))
                {
                    brake_CurrencyType.Add(int.Parse(brake_CurrencyTypeItems[j]));
                }
            }
            cfg[(int)Key.Brake_CurrencyType] = brake_CurrencyType;
            // Brake_CurrencyCount
            List<int> brake_CurrencyCount = new List<int>();
            string brake_CurrencyCountCell = _content[index][(int)Key.Brake_CurrencyCount];
            string[] brake_CurrencyCountItems = brake_CurrencyCountCell.Split(new char[] { '|' });
            for (int j = 0; j < brake_CurrencyCountItems.Length; j++)
            {
                if (!string.IsNullOrEmpty(brake_CurrencyCountItems[j]))
                {
                    brake_CurrencyCount.Add(int.Parse(brake_CurrencyCountItems[j]));
                }
            }
            cfg[(int)Key.Brake_CurrencyCount] = brake_CurrencyCount;
        }

        return cfg;
    }

    /// <summary>
    /// Returns the ids in file order, which Init relies on to pick the first and last car. Unlike
    /// GetCfg it uses int.Parse, so a non-numeric id cell throws here.
    /// </summary>
    public static List<int> GetAssetIDs()
    {
        List<int> assetIDs = new List<int>();

        for (int i = 2; i < _content.Count; i++)
        {
            int assetID = int.Parse(_content[i][(int)Key.AssetID]);
            assetIDs.Add(assetID);
        }

        return assetIDs;
    }

    /// <summary>
    /// Returns null when the archive's AssetID has no row. Effect and audio names and volumes are
    /// fixed; the paint color and the three attributes come from the config and the archive.
    /// </summary>
    public static CarSetting GetPlayerCarSetting(CarArchive carArchive)
    {
        IDictionary<int, object> carCfg = GetCfg(carArchive.AssetID);

        if (carCfg == null || carCfg.Count == 0)
        {
            Debug.LogError("[GameState:GetUserCarSetting] Can't get carCfg from CarCfg ! (carName : " + carArchive.AssetID + ")");
            return null;
        }

        CarSetting carSetting = new CarSetting();
        carSetting.AssetName = @"Car/" + carCfg[(int)Key.AssetName];
        carSetting.Effect.FxFrontLightAssetName = string.Empty;
        carSetting.Effect.FxRearLightAssetName = string.Empty;
        carSetting.Effect.FxBrakeLightAssetName = @"FxLightRed";
        carSetting.Effect.FxTurnLightAssetName = string.Empty;
        carSetting.Effect.FxTyreSkidmarkAssetName = string.Empty;
        carSetting.Audio.Engine = "Engine";
        carSetting.Audio.EngineVolumeMin = 0.5f;
        carSetting.Audio.EngineVolumeMax = 0.9f;
        carSetting.Audio.Skid = "Skid";
        carSetting.Audio.SkidVolumeMax = 0.6f;
        carSetting.Audio.Crash = "Crash";
        carSetting.Audio.CrashVolumeMax = 0.6f;

        List<Color> paintColors = (List<Color>)carCfg[(int)Key.PaintColor];

        // A custom color of all zeros counts as unset, so exact black picks the preset at
        // PaintColorIndex instead.
        if (carArchive.PaintColor_r == 0 && carArchive.PaintColor_g == 0 && carArchive.PaintColor_b == 0)
        {
            carSetting.PaintColor = paintColors[carArchive.PaintColorIndex];
        }
        else
        {
            carSetting.PaintColor = new Color(carArchive.PaintColor_r, carArchive.PaintColor_g, carArchive.PaintColor_b, 1.0f);
        }

        List<int> power = (List<int>)carCfg[(int)Key.Power];
        // An index past the last level is clamped to the top level: with 3 power levels and
        // PowerIndex 5, power[2] is used. Top speed and brake below follow the same rule.
        if (power.Count - 1 < carArchive.PowerIndex)
        {
            carSetting.Attribute.Power = power[power.Count - 1];
        }
        else
        {
            carSetting.Attribute.Power = power[carArchive.PowerIndex];
        }

        List<float> topSpeed = (List<float>)carCfg[(int)Key.TopSpeed];
        if (topSpeed.Count - 1 < carArchive.TopSpeedIndex)
        {
            carSetting.Attribute.TopSpeed = topSpeed[topSpeed.Count - 1];
        }
        else
        {
            carSetting.Attribute.TopSpeed = topSpeed[carArchive.TopSpeedIndex];
        }

        List<int> brake = (List<int>)carCfg[(int)Key.Brake];
        if (brake.Count - 1 < carArchive.BrakeIndex)
        {
            carSetting.Attribute.Brake = brake[brake.Count - 1];
        }
        else
        {
            carSetting.Attribute.Brake = brake[carArchive.BrakeIndex];
        }

        carSetting.IsPlayer = true;

        return carSetting;
    }

    /// <summary>
    /// NPC cars ignore the CSV: power, handling and brake are fixed, top and minimum speed come
    /// from Setting, front, brake and turn lights are set, and audio names stay blank.
    /// </summary>
    public static CarSetting GetNPCCarSetting(string carAssetName)
    {
        CarSetting carSetting = new CarSetting();
        carSetting.AssetName = @"Car/" + carAssetName;
        carSetting.Attribute.Power = 1000.0f;
        carSetting.Attribute.TopSpeed = Setting.NPCSpeedMax;
        carSetting.Attribute.Handling = 1.5f;
        carSetting.Attribute.Brake = 5000.0f;
        carSetting.SpeedMin = Setting.NPCSpeedMin;
        carSetting.Effect.FxFrontLightAssetName = @"FxLightWhite";
        carSetting.Effect.IsFxFrontLightPlay = true;
        carSetting.Effect.FxRearLightAssetName = string.Empty;
        carSetting.Effect.FxBrakeLightAssetName = @"FxLightRed";
        carSetting.Effect.IsFxBrakeLightPlay = true;
        carSetting.Effect.FxTurnLightAssetName = @"FxLightYellow";
        carSetting.Effect.FxTyreSkidmarkAssetName = string.Empty;

        carSetting.Audio.Engine = string.Empty;
        carSetting.Audio.Skid = string.Empty;
        carSetting.Audio.Crash = string.Empty;

        return carSetting;
    }

    /// <summary>
    /// Rating = 1 + 4 × (0.5·power + 0.3·topSpeed + 0.2·brake). Each part is scaled from the first
    /// car's lowest level to the last car's highest level.
    /// </summary>
    public static float GetRating(CarArchive carArchive)
    {
        IDictionary<int, object> carCfg = GetCfg(carArchive.AssetID);

        // A car with no row gets the lowest rating, 1.0, after logging an error.
        if (carCfg == null || carCfg.Count == 0)
        {
            Debug.LogErrorFormat("[CarCfg:GetRating] Can't get carCfg from CarCfg ! (carAssetID : {0})", carArchive.AssetID);
            return 1.0f;
        }

        List<int> power = (List<int>)carCfg[(int)Key.Power];
        List<int> firstPower = (List<int>)_firstCarCfg[(int)Key.Power];
        List<int> lastPower = (List<int>)_lastCarCfg[(int)Key.Power];
        // As in GetPlayerCarSetting, an index past the last level uses the top level. Equal first
        // and last values divide by zero.
        float powerRate = ((float)power[Mathf.Min(carArchive.PowerIndex, power.Count - 1)] - firstPower[0]) / (lastPower[lastPower.Count - 1] - firstPower[0]);

        List<float> topSpeed = (List<float>)carCfg[(int)Key.TopSpeed];
        List<float> firstTopSpeed = (List<float>)_firstCarCfg[(int)Key.TopSpeed];
        List<float> lastTopSpeed = (List<float>)_lastCarCfg[(int)Key.TopSpeed];
        // Each rate is 0 at the first car's lowest level and 1 at the last car's highest level,
        // and falls outside 0 to 1 for values beyond those ends.
        float topSpeedRate = (topSpeed[Mathf.Min(carArchive.TopSpeedIndex, topSpeed.Count - 1)] - firstTopSpeed[0]) / (lastTopSpeed[lastTopSpeed.Count - 1] - firstTopSpeed[0]);

        List<int> brake = (List<int>)carCfg[(int)Key.Brake];
        List<int> firstBrake = (List<int>)_firstCarCfg[(int)Key.Brake];
        List<int> lastBrake = (List<int>)_lastCarCfg[(int)Key.Brake];
        // For example, with firstBrake[0] = 10000, a last top level of 16000 and the car's level
        // at 13000, brakeRate = (13000 - 10000) / 6000 = 0.5.
        float brakeRate = ((float)brake[Mathf.Min(carArchive.BrakeIndex, brake.Count - 1)] - firstBrake[0]) / (lastBrake[lastBrake.Count - 1] - firstBrake[0]);

        // The weights add up to 1, so the blend stays between 0 and 1 whenever all three rates do.
        float carRating = powerRate * 0.5f + topSpeedRate * 0.3f + brakeRate * 0.2f;
        // With example weighted rates of 0.4, the rating is 1 + 0.4 × 4 = 2.6. The top car at full
        // level reaches 5.0.
        carRating = 1.0f + carRating * 4.0f;

        return carRating;
    }
}
