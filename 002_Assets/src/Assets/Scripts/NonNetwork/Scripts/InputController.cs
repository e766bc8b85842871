/*
 * Keeps the list of registered InputChild items and moves NGUI's selected object among them.
 * Children call Add and Remove from their own OnEnable and OnDisable, and they forward key presses
 * to the Go methods, each of which sets UICamera.selectedObject. Tab order follows TabIndex, while
 * arrow moves stay within the child's row or column and wrap around at the ends. When nothing
 * active is selected, Update and SelectDefault both fall back to the child with the lowest
 * TabIndex.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InputController : MonoBehaviour
{
    protected readonly List<InputChild> Children = new List<InputChild>();
    public bool DisableOnPause = true;
    public bool SelectOnAwake = true;

    void Start()
    {
    }

    void OnEnable()
    {
        // SelectDefault runs a quarter second later and is called by method name, so children that
        // register during that time are already in the list.
        Invoke("SelectDefault", 0.25f);
    }

    public void Add(InputChild child)
    {
        Children.Add(child);
    }

    public void Remove(InputChild child)
    {
        Children.Remove(child);
    }

    public void GoInvoke(InputChild child)
    {
        // Sends OnPress(true) to every component on the child and on its descendants, so that
        // Space or Return act as a press.
        child.gameObject.BroadcastMessage("OnPress", true);
    }

    public void GoNext(InputChild child)
    {
        var items = Children.OrderBy(o => o.TabIndex);
        // Picks the first item with a strictly higher TabIndex, otherwise wraps to the lowest.
        // With TabIndex values 1, 3 and 5, a call from 5 selects 1. Any other item sharing the
        // current TabIndex is skipped.
        InputChild item = items.FirstOrDefault(o => o.TabIndex > child.TabIndex) ?? items.FirstOrDefault();
        UICamera.selectedObject = item == null ? null : item.gameObject;
    }

    public void GoBack(InputChild child)
    {
        var items = Children.OrderBy(o => o.TabIndex);
        // Mirrors GoNext: it picks the nearest lower TabIndex, otherwise wraps to the highest, so
        // from 1 among 1, 3 and 5 it selects 5.
        InputChild item = items.LastOrDefault(o => o.TabIndex < child.TabIndex) ?? items.LastOrDefault();
        UICamera.selectedObject = item == null ? null : item.gameObject;
    }

    public void GoLeft(InputChild child)
    {
        var items = Children.Where(o => o.Row == child.Row).OrderBy(o => o.Col);
        // Only children on the same Row count. The nearest lower Col wins, otherwise it wraps to
        // the rightmost, which is the child itself when it is alone in its row.
        InputChild item = items.LastOrDefault(o => o.Col < child.Col) ?? items.LastOrDefault();
        UICamera.selectedObject = item == null ? null : item.gameObject;
    }

    public void GoRight(InputChild child)
    {
        var items = Children.Where(o => o.Row == child.Row).OrderBy(o => o.Col);
        InputChild item = items.FirstOrDefault(o => o.Col > child.Col) ?? items.FirstOrDefault();
        UICamera.selectedObject = item == null ? null : item.gameObject;
    }

    public void GoUp(InputChild child)
    {
        var items = Children.Where(o => o.Col == child.Col).OrderBy(o => o.Row);
        // Up means a smaller Row within the same Col, wrapping to the largest Row when nothing is
        // above.
        InputChild item = items.LastOrDefault(o => o.Row < child.Row) ?? items.LastOrDefault();
        UICamera.selectedObject = item == null ? null : item.gameObject;
    }

    public void GoDown(InputChild child)
    {
        var items = Children.Where(o => o.Col == child.Col).OrderBy(o => o.Row);
        InputChild item = items.FirstOrDefault(o => o.Row > child.Row) ?? items.FirstOrDefault();
        UICamera.selectedObject = item == null ? null : item.gameObject;
    }

    void Update()
    {
        // With no active selection, no InputChild receives arrow or Tab keys, so this is the only
        // way those keys can start navigation.
        if (UICamera.selectedObject == null || !NGUITools.GetActive(UICamera.selectedObject))
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) ||
                Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow) ||
                Input.GetKeyDown(KeyCode.Tab))
            {
                InputChild item = Children.OrderBy(o => o.TabIndex).FirstOrDefault();
                if (item != null)
                {
                    UICamera.selectedObject = item.gameObject;
                }
            }
        }
    }

    private void SelectDefault()
    {
        if (SelectOnAwake && (UICamera.selectedObject == null || !NGUITools.GetActive(UICamera.selectedObject)))
        {
            InputChild item = Children.OrderBy(o => o.TabIndex).FirstOrDefault();
            if (item != null)
            {
                UICamera.selectedObject = item.gameObject;
            }
        }
    }
}
