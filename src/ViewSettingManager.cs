using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Body sway settings of a car model; the car uses Settings[CurrentIndex].
/// </summary>
public class ViewSettingManager : MonoBehaviour
{
    [Serializable]
    public class ViewSetting
    {
        public float BodyVerticalOffset = 2;
        public float BodyHorizontalOffset = 10;
        public float ChassisHorizontalOffset = 5;
    }

    public List<ViewSetting> Settings = new List<ViewSetting>();
    public int CurrentIndex;
}
