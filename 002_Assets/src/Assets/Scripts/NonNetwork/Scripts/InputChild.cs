/*
 * Makes a UI object keyboard-navigable. While enabled, each instance is registered with the
 * scene's InputController. It becomes NGUI's selected object when hovered and turns the key events
 * it receives into controller navigation calls. Col and Row place it in the arrow-key grid, and
 * TabIndex orders it for Tab and Shift+Tab.
 */
using UnityEngine;

public class InputChild : MonoBehaviour
{
    public int Col;
    public int Row;
    public int TabIndex;
    public bool enableArraowKey = true;

    InputController controller;

    public void Awake()
    {
        // The lookup sits in Awake because Unity runs Awake before OnEnable on the same object, so
        // the controller is already set when Add is first called.
        controller = FindObjectOfType<InputController>();
    }

    void OnEnable()
    {
        controller.Add(this);
    }
    void OnDisable()
    {
        controller.Remove(this);
        // Clearing the selection stops NGUI from sending keys to an item that is no longer
        // enabled. The controller's Update then selects the lowest TabIndex on the next arrow or
        // Tab press.
        if (UICamera.selectedObject == gameObject)
        {
            UICamera.selectedObject = null;
        }
    }
    void OnHover(bool isHover)
    {
        // Hover-in selects this object. Hover-out, or any hover while the component is disabled,
        // clears the selection, but only if this object still holds it.
        if (base.enabled && isHover)
        {
            UICamera.selectedObject = gameObject;
        }
        else if (UICamera.selectedObject == gameObject)
        {
            UICamera.selectedObject = null;
        }
    }
    void OnKey(KeyCode key)
    {
        // Arrow keys obey enableArraowKey, while Space, Return and Tab always act.
        if (base.enabled && NGUITools.GetActive(gameObject))
        {
            switch (key)
            {
                case KeyCode.LeftArrow:
                    if (enableArraowKey)
                    {
                        controller.GoLeft(this);
                    }
                    break;
                case KeyCode.RightArrow:
                    if (enableArraowKey)
                    {
                        controller.GoRight(this);
                    }
                    break;
                case KeyCode.UpArrow:
                    if (enableArraowKey)
                    {
                        controller.GoUp(this);
                    }
                    break;
                case KeyCode.DownArrow:
                    if (enableArraowKey)
                    {
                        controller.GoDown(this);
                    }
                    break;
                case KeyCode.Space:
                case KeyCode.Return:
                    controller.GoInvoke(this);
                    break;
                case KeyCode.Tab:
                    // Holding either Shift key turns Tab into a backward step.
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        controller.GoBack(this);
                    }
                    else
                    {
                        controller.GoNext(this);
                    }
                    break;
            }
        }
    }
}
