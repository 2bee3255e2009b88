/*
 * Implements the async result interface with settable response code, state, asset name, Unity
 * object and id.
 */
using UnityEngine;
using System;

using Base;

public class LoadAssetResult : Base.IAsyncResult
{
    public int ResponseCode { get; set; }

    public object AsyncState { get; set; }

    public string AssetName { get; set; }

    public UnityEngine.Object Obj { get; set; }

    public string Id { get; set; }
}
