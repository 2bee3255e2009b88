/*
 * Looks up display text by numeric ID in a CSV whose columns follow Key: the ID, then one column
 * per language. GetContent reads the CurrentLanguage column and returns an empty string for an
 * unknown ID. ChangeLanguage sets the language and passes it to the LocalData model.
 */
using System.Collections.Generic;
using Base;

public static class LocalizationCfg
{
    public enum Key
    {
        ID, English, Simplified_Chinese, Traditional_Chinese
    }

    public static Key CurrentLanguage = Key.English;

    private static string ConfigFile = @"Config/Localization.csv";

    private static List<List<string>> _content;
    public static void Init()
    {
        _content = CSVHelper.ReadCSVFile(Utility.AppDataScriptUrl + ConfigFile);
    }

    public static string GetContent(int id)
    {
        string content = string.Empty;

        // Scans from row 0; rows whose ID cell does not parse never match.
        for (int i = 0; i < _content.Count; i++)
        {
            int rowID = -1;
            if (int.TryParse(_content[i][(int)Key.ID], out rowID) && id == rowID)
            {
                content = _content[i][(int)CurrentLanguage];
                break;
            }
        }

        return content;
    }

    public static void ChangeLanguage(Key language)
    {
        CurrentLanguage =  language;

        LocalData localData = Framework.Model.GetData(LocalData.ID) as LocalData;
        localData.RefreshLanguage(CurrentLanguage);
    }
}
