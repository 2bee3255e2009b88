/*
 * Returns the operating system language that Unity detects.
 */
using UnityEngine;

public class Tools
{
    public static SystemLanguage GetSystemLanguage()
    {
        return Application.systemLanguage;
    }
}
