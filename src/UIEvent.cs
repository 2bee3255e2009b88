/*
 * Lets code subscribe to a Unity Button's clicks and receive the button's Transform. GetButton
 * reuses or attaches one ButtonEventListener per GameObject, which hooks Button.onClick in Start
 * and forwards each click to onClickEvent subscribers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ButtonEventListener : MonoBehaviour
{
    public event Action<Transform> onClickEvent;

    private Transform _transform;

    private void Start()
    {
        _transform = transform;
        // Needs a Button component on the same GameObject.
        _transform.GetComponent<Button>().onClick.AddListener(OnBtClick);
    }

    private void OnBtClick()
    {
        if (onClickEvent != null)
        {
            onClickEvent(_transform);
        }
    }
}

public class UIEventListener
{
    public static ButtonEventListener GetButton(Button bt)
    {
        ButtonEventListener listener = bt.gameObject.GetComponent<ButtonEventListener>();
        if (listener == null)
        {
            listener = bt.gameObject.AddComponent<ButtonEventListener>();
        }

        return listener;
    }
}
