/*
 * Attaches a PassCfgInfo record to a scene object; Start and Update are empty.
 */
using UnityEngine;
using Base;

public class PassPoint : MonoBehaviour
{
    public PassCfgInfo Info;

    void Start ()
    {
	}
	
	void Update ()
    {
	
	}
}
