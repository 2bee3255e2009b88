/*
 * Serializable player save: level, experience, three currency balances, rewarded-video timing, a
 * car rating in the 1 to 5 range that CarCfg.GetRating produces, top score, an ads flag, sign-on
 * times, the current car id with per-car archives stored as byte arrays, and lists of game mode
 * and map ids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Base;

[System.Serializable]
public class PlayerArchive
{
    // Currency
    public enum CurrencyType
    {
        Copper, Silver, Gold, ADS, Dollar, Free
    }

    public int Version = -1;
    public int Exp = 0;
    public int Lv = 1;
    public int CurrencyCopper = 0;
    public int CurrencySilver = 0;
    public int CurrencyGold = 0;

    // Get reward video time 
    public long VideoRewardGetTime = 0;
    public int VideoRewardIndex = 0;

    // Rating
    // 1.0 - 5.0
    public float CarRating;
    public int TopScore = 0;
    public bool HasAds = true;

    public List<long> SignOnTimes = new List<long>();

    // Car
    public int CurrentCarAssetID = 1;
    public List<byte[]> CarArchiveStrings = new List<byte[]>();

    // Game mode ids
    public List<int> GameModeIDs = new List<int>();
    // Game map ids
    public List<int> GameMapIDs = new List<int>();
}
