/*
 * Shows a tutorial marker and lifts highlightItem above other UI by giving it a UIPanel at depth
 * 981. A panel is added when none exists, except when index is 23. Hide restores the original
 * depth if the panel existed at the first Show, and otherwise destroys the panel. Both paths call
 * ParentHasChanged on every UIRect under highlightItem so the widgets pick up the change. Awake
 * hides the object unless Show or Hide has already run.
 */
using UnityEngine;

public class TutorialIndicator : MonoBehaviour
{
    public int index = 0;

    public GameObject highlightItem;

    private bool activeSetByOtherPlace;

    private bool neverShow = true;

    private bool alreayPanel = false;
    private int originPanelDepth = 0;

    void Awake()
    {
        // Show sets the flag before activating, so an indicator first activated by Show stays
        // visible through its Awake.
        if (!activeSetByOtherPlace)
        {
            gameObject.SetActive(false);
        }
    }

    void Start()
    {
        name = string.Format("{0}.IndicatorItem", index);
    }

    void Update()
    {

    }

    [ContextMenu("Show")]
    public void Show()
    {
        activeSetByOtherPlace = true;
        gameObject.SetActive(true);

        if (highlightItem != null)
        {
            UIPanel panel = highlightItem.GetComponent<UIPanel>();

            if (panel == null)
            {
                // With no panel yet, whatever Show adds is treated as temporary and is removed
                // again by Hide.
                alreayPanel = false;

                if (index != 23)
                {
                    panel = highlightItem.AddComponent<UIPanel>();
                }
            }
            else
            {
                // Ownership of an existing panel is decided only on the first Show; a panel added
                // by an earlier Show is never mistaken for a pre-existing one.
                if (neverShow)
                {
                    alreayPanel = true;
                }

                originPanelDepth = panel.depth;
            }


            if (panel != null)
            {
                panel.depth = 981;
            }

            UIRect[] rects = highlightItem.GetComponentsInChildren<UIRect>(true);

            foreach (UIRect rect in rects)
            {
                rect.ParentHasChanged();
            }
        }

        neverShow = false;
    }

    [ContextMenu("Hide")]
    void _hide()
    {
        Hide(true);
    }

    public void Hide(bool immediate = true)
    {
        activeSetByOtherPlace = true;
        gameObject.SetActive(false);

        if (highlightItem != null)
        {
            UIPanel panel = highlightItem.GetComponent<UIPanel>();

            if (panel != null)
            {
                if (alreayPanel)
                {
                    panel.depth = originPanelDepth;
                }
                else
                {
                    // DestroyImmediate removes the panel before the ParentHasChanged loop below;
                    // Destroy defers removal to the end of the frame, so the loop still sees it.
                    if (immediate)
                    {
                        DestroyImmediate(panel);
                    }
                    else
                    {
                        Destroy(panel);
                    }
                }
            }

            UIRect[] rects = highlightItem.GetComponentsInChildren<UIRect>(true);

            foreach (UIRect rect in rects)
            {
                rect.ParentHasChanged();
            }
        }
    }
}
