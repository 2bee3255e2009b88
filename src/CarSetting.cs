/*
 * Holds every value a car is built from, grouped into handling attributes, light and tyre effects,
 * and engine, skid and crash audio, each with usable defaults. The classes are marked Serializable
 * so they can be serialized and edited as plain fields. Clone copies one setting into another,
 * giving the target its own nested groups and arrays so that later edits to either setting do not
 * reach the other.
 */
using System;
using UnityEngine;

/// <summary>
/// Everything a car is built from. The defaults give a car that drives: gears, RPM range, pitch
/// range, mass and handling are all non-zero.
/// </summary>
[Serializable]
public class CarSetting
{
    /// <summary>
    /// MAX comes last, so its integer value (3) equals the number of control kinds before it.
    /// </summary>
    public enum CarControlType
    {
        UserRacer,
        UserParkour,
        NPCTraffic,
        MAX,
    }

    [Serializable]
    public class AttributeSetting
    {
        public float Mass = 1500f;
        public float Power = 400f;
        public float TopSpeed = 50f;
        public float Brake = 8000f;
        public float Handling = 1f;
        public float MotorIdleRPM = 1000f;
        public float MotorShiftGearRPM = 6000f;
        // Fractions of TopSpeed where each gear starts; GearRatios has one entry per gear.
        public float[] GearSpeedRatios = new float[] { 0f, 0.2f, 0.4f, 0.6f, 0.8f };
        public float[] GearRatios = new float[] { 4f, 3f, 2f, 1.5f, 1f };
    }

    [Serializable]
    public class EffectSetting
    {
        public string FxFrontLightAssetName = string.Empty;
        public string FxRearLightAssetName = string.Empty;
        public string FxBrakeLightAssetName = string.Empty;
        public string FxTurnLightAssetName = string.Empty;
        public string FxTyreSkidmarkAssetName = string.Empty;
        public string FxTyreSmokeAssetName = string.Empty;
        public bool IsFxFrontLightPlay;
        public bool IsFxRearLightPlay;
        public bool IsFxBrakeLightPlay;
        public bool IsTurnLightLeftPlay;
        public bool IsTurnLightRightPlay;
    }

    [Serializable]
    public class AudioSetting
    {
        public string Engine = string.Empty;
        /// <summary>
        /// The engine volume and pitch each go from their Min to their Max value; by default volume
        /// runs 0.5 to 0.9 and pitch 0.5 to 1.5.
        /// </summary>
        public float EngineVolumeMin = 0.5f;
        public float EngineVolumeMax = 0.9f;
        public float EnginePitchMin = 0.5f;
        public float EnginePitchMax = 1.5f;
        public string Skid = string.Empty;
        public float SkidVolumeMax = 0.6f;
        public string Crash = string.Empty;
        public float CrashVolumeMax = 0.6f;
    }

    public string AssetName = string.Empty;
    public bool IsPlayer;
    /// <summary>
    /// Left unset, this is UserRacer, the first enum value.
    /// </summary>
    public CarControlType ControlType;
    public float SpeedMin;
    // White leaves the model's own paint texture as it is.
    public Color PaintColor = Color.white;
    public bool UseMirrorLeft;
    public bool UseMirrorMiddle;
    public bool UseMirrorRight;

    /// <summary>
    /// Each setting creates its own nested groups, so two settings share a group only if one is
    /// assigned to the other.
    /// </summary>
    public AttributeSetting Attribute = new AttributeSetting();
    public EffectSetting Effect = new EffectSetting();
    public AudioSetting Audio = new AudioSetting();

    /// <summary>
    /// Copies every value of other into this setting; arrays and nested settings are copied, not
    /// shared.
    /// </summary>
    public void Clone(CarSetting other)
    {
        // Strings are immutable, so sharing their references is the same as copying them.
        AssetName = other.AssetName;
        IsPlayer = other.IsPlayer;
        ControlType = other.ControlType;
        SpeedMin = other.SpeedMin;
        // Color is a struct, so it is copied by value.
        PaintColor = other.PaintColor;
        UseMirrorLeft = other.UseMirrorLeft;
        UseMirrorMiddle = other.UseMirrorMiddle;
        UseMirrorRight = other.UseMirrorRight;

        // A new group replaces the old one, so anyone still holding this setting's previous
        // Attribute keeps the old values. If other's Attribute, Effect or Audio is null, or either
        // of its gear arrays is null, the copy throws a NullReferenceException. A field added to
        // any group is not copied unless a line is added here.
        Attribute = new AttributeSetting();
        Attribute.Mass = other.Attribute.Mass;
        Attribute.Power = other.Attribute.Power;
        Attribute.TopSpeed = other.Attribute.TopSpeed;
        Attribute.Brake = other.Attribute.Brake;
        Attribute.Handling = other.Attribute.Handling;
        Attribute.MotorIdleRPM = other.Attribute.MotorIdleRPM;
        Attribute.MotorShiftGearRPM = other.Attribute.MotorShiftGearRPM;
        // Array.Clone gives a new array, and because the elements are floats, every value is
        // copied too.
        Attribute.GearSpeedRatios = (float[])other.Attribute.GearSpeedRatios.Clone();
        Attribute.GearRatios = (float[])other.Attribute.GearRatios.Clone();

        Effect = new EffectSetting();
        Effect.FxFrontLightAssetName = other.Effect.FxFrontLightAssetName;
        Effect.FxRearLightAssetName = other.Effect.FxRearLightAssetName;
        Effect.FxBrakeLightAssetName = other.Effect.FxBrakeLightAssetName;
        Effect.FxTurnLightAssetName = other.Effect.FxTurnLightAssetName;
        Effect.FxTyreSkidmarkAssetName = other.Effect.FxTyreSkidmarkAssetName;
        Effect.FxTyreSmokeAssetName = other.Effect.FxTyreSmokeAssetName;
        Effect.IsFxFrontLightPlay = other.Effect.IsFxFrontLightPlay;
        Effect.IsFxRearLightPlay = other.Effect.IsFxRearLightPlay;
        Effect.IsFxBrakeLightPlay = other.Effect.IsFxBrakeLightPlay;
        Effect.IsTurnLightLeftPlay = other.Effect.IsTurnLightLeftPlay;
        Effect.IsTurnLightRightPlay = other.Effect.IsTurnLightRightPlay;

        Audio = new AudioSetting();
        Audio.Engine = other.Audio.Engine;
        Audio.EngineVolumeMin = other.Audio.EngineVolumeMin;
        Audio.EngineVolumeMax = other.Audio.EngineVolumeMax;
        Audio.EnginePitchMin = other.Audio.EnginePitchMin;
        Audio.EnginePitchMax = other.Audio.EnginePitchMax;
        Audio.Skid = other.Audio.Skid;
        Audio.SkidVolumeMax = other.Audio.SkidVolumeMax;
        Audio.Crash = other.Audio.Crash;
        Audio.CrashVolumeMax = other.Audio.CrashVolumeMax;
    }
}
