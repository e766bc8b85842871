using GOLib;
using UnityEngine;

public class TutorialYinziAdjust : MonoBehaviour
{
    public UIPanel panel; // host, yinzi need under this panel to resize
    public UILabel label;

    private float scrollSpeed = 32.5f;

    // Use this for initialization
    void Start()
    {
        // The label starts at the clip region's centre y minus half its height (w), then scrolls
        // up by its own height plus 20.
        float panelTopY = panel.baseClipRegion.y - panel.baseClipRegion.w * 0.5f;
        label.transform.localPosition = new Vector3(0, panelTopY, 0);

        TweenPosition tweenPos = label.GetComponent<TweenPosition>();

        tweenPos.from = new Vector3(0, panelTopY, 0);
        tweenPos.to = new Vector3(0, label.height + panelTopY + 20, 0);

        // Duration grows with label height at 32.5 units per second: a 325-high label takes 10 s
        // to travel 345.
        tweenPos.duration = label.height / scrollSpeed;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
