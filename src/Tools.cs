using UnityEngine;

public class Tools
{
    /// <summary>
    /// Returns the device language as Unity reports it.
    /// </summary>
    public static SystemLanguage GetSystemLanguage()
    {
        SystemLanguage s = Application.systemLanguage;

        return s;
    }
}
