/*
 * A component with public UID, Transform and Rigidbody fields; its Start is empty.
 */
using UnityEngine;

public class StaticObject : MonoBehaviour
{
    public int UID;
    public Transform ThisTransform;
    public Rigidbody ThisRigidbody;

    private void Start()
    {

    }
}
