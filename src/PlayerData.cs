using Base;

/// <summary>
/// The player's archive. Owned cars are kept serialized in Archive.CarArchiveStrings.
/// </summary>
public class PlayerData : Data
{
    public static int ID = 652290131;

    public string SaveKey = "PlayerData";
    public string Nickname = string.Empty;
    public PlayerArchive Archive;

    public PlayerData() : base(ID)
    {
    }

    /// <summary>
    /// Stores the car (replacing the one with that AssetID), makes it current and saves.
    /// </summary>
    public void RefreshCar(CarArchive archive)
    {
        byte[] bytes = Utility.Serialize(archive);
        int index = IndexOfCar(archive.AssetID);
        if (index >= 0)
        {
            Archive.CarArchiveStrings[index] = bytes;
        }
        else
        {
            Archive.CarArchiveStrings.Add(bytes);
        }

        Archive.CurrentCarAssetID = archive.AssetID;
        Utility.SaveData(SaveKey, Archive);
    }

    public bool GetCarArchive(int assetID, out CarArchive archive)
    {
        int index = IndexOfCar(assetID);
        archive = index >= 0 ? Utility.UnSerialize<CarArchive>(Archive.CarArchiveStrings[index]) : null;
        return archive != null;
    }

    /// <summary>
    /// carID is the car's index in the archive's car list, -1 when not owned.
    /// </summary>
    public bool HasCar(int assetID, out int carID)
    {
        carID = IndexOfCar(assetID);
        return carID >= 0;
    }

    /// <summary>
    /// hasMoney is what the player has of that currency; only Copper, Silver and Gold are kept.
    /// </summary>
    public bool CheckCurrency(int currencyType, int currencyCount, out int hasMoney)
    {
        switch ((PlayerArchive.CurrencyType)currencyType)
        {
            case PlayerArchive.CurrencyType.Copper:
                hasMoney = Archive.CurrencyCopper;
                break;
            case PlayerArchive.CurrencyType.Silver:
                hasMoney = Archive.CurrencySilver;
                break;
            case PlayerArchive.CurrencyType.Gold:
                hasMoney = Archive.CurrencyGold;
                break;
            default:
                hasMoney = 0;
                return false;
        }

        return hasMoney >= currencyCount;
    }

    private int IndexOfCar(int assetID)
    {
        for (int i = 0; i < Archive.CarArchiveStrings.Count; i++)
        {
            if (Utility.UnSerialize<CarArchive>(Archive.CarArchiveStrings[i]).AssetID == assetID)
            {
                return i;
            }
        }

        return -1;
    }
}
