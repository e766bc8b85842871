/*
 * Runs a slot machine whose reels are looping NGUI scroll views, each holding one node per
 * unlocked resource or event icon. Init and GenerateItem build the nodes and resourceOrderDict,
 * which maps each ResourceId to its node index, and rebuild both when the city level changes.
 * StartRoll spins every reel at a fixed per-frame speed for a staggered time. When a reel's timer
 * ends, Update jumps it near its result and eases the last few nodes in with a TweenValue.
 * Event_RollEnd fires when the last reel settles, and HideAfterDelay closes the machine and raises
 * Event_Close.
 */
using SLGSanGuo.DataClass;
using GOLib.Tool;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomEventTigerMachine : MonoBehaviour
{
    public UIScrollView[] slotScrollViews;
    public UIGrid[] slotGrids;
    public UIPanel[] slotPanels;
    public UIClose closeScript;
    public GameObject starVFX;
    public GameObject[] tailVFXs;
    public Holoville.HOTween.Path.HOPath[] tailPaths;
    public Transform recycle;
    public UILabel apCostLabel;

    /// <summary>
    /// 滚动完成事件，在所有滚轮完成减速滚动后触发
    /// </summary>
    public Action Event_RollEnd;

    /// <summary>
    /// 关闭事件，在延时隐藏完成后触发
    /// </summary>
    public Action Event_Close;

    /// <summary>
    /// Height of one reel node in scroll units; reel offsets are turned into node counts by
    /// dividing by it.
    /// </summary>
    private int nodeSize = 100;

    /// <summary>
    /// One node list per reel, so at most three grids can be filled. Within a list, a node's index
    /// equals its order in resourceOrderDict.
    /// </summary>
    private List<GameObject>[] slotItems =
    {
        new List<GameObject>(),
        new List<GameObject>(),
        new List<GameObject>()
    };

    /// <summary>
    /// Seconds of constant-speed spin left for each reel, counted down in Update.
    /// </summary>
    private float[] slotRunTimers;
    /// <summary>
    /// Set for one frame when a reel's spin timer runs out, so the stop handling in Update runs
    /// once for that reel.
    /// </summary>
    private bool[] slotEndRolls;
    private float basicStopTime = 0.5f;
    /// <summary>
    /// Extra spin time added per reel index, so the reels stop one after another from left to
    /// right.
    /// </summary>
    private float slotStopDelay = 1f;
    private bool isStartRoll;

    /// <summary>
    /// Pool of detached nodes that GenerateItem reuses before instantiating new ones.
    /// </summary>
    private List<GameObject> recycledItems = new List<GameObject>(200);

    private ResourceId[] slotResults;
    /// <summary>
    /// Per-reel multiplier: reel i moves at basicScrollSpeed times (1 + factor × i) and eases out
    /// for basicStopTime times the same amount.
    /// </summary>
    private float slotSpeedFactor;
    /// <summary>
    /// Applied once per frame, not per second, so the spin distance depends on frame rate.
    /// </summary>
    private float basicScrollSpeed = -30f;
    private float runSpeedFactor = 1f;

    private GameObject nodePrefab;
    private Dictionary<ResourceId, int> resourceOrderDict;
    /// <summary>
    /// Last tween value applied to each reel, so OnTweenValueUpdate can move the reel by the
    /// difference only.
    /// </summary>
    private float[] slotMoveRelatives;

    void Update()
    {
        if (isStartRoll)
        {
            int scrollViewIndex = 0;
            foreach (UIScrollView scrollView in slotScrollViews)
            {
                if (slotRunTimers[scrollViewIndex] > 0)
                {
                    // When a reel's timer crosses zero, it is flagged to stop and its clip is
                    // shrunk to one node high. Rolling ends with the last reel, which always has
                    // the longest timer because StartRoll adds slotStopDelay per index.
                    scrollView.MoveRelative(new Vector3(0, basicScrollSpeed * (1 + slotSpeedFactor * scrollViewIndex), 0));
                    slotRunTimers[scrollViewIndex] -= Time.deltaTime;
                    if (slotRunTimers[scrollViewIndex] <= 0)
                    {
                        slotEndRolls[scrollViewIndex] = true;
                        slotPanels[scrollViewIndex].SetRect(0, 0, 128, nodeSize);

                        if (scrollViewIndex == slotScrollViews.Length - 1)
                        {
                            isStartRoll = false;
                        }
                    }
                }

                scrollViewIndex++;
            }
        }

        // Stop handling runs outside the isStartRoll check, so the last reel is still handled in
        // the frame that clears it.
        for (int i = 0; i < slotScrollViews.Length; i++)
        {
            if (slotEndRolls[i])
            {
                slotEndRolls[i] = false;

                int resultItemOrder = resourceOrderDict[slotResults[i]];

                float tailRunSpeed = basicScrollSpeed * (1 + slotSpeedFactor * i);
                float slotStopTime = basicStopTime * (1 + slotSpeedFactor * i);

                // With slotSpeedFactor at 0, the tail is |−30 × 30 × 0.5 / 100| = 4.5, truncated
                // to 4 nodes eased in after the jump.
                int tailItemCount = (int)Mathf.Abs(tailRunSpeed * 30f * slotStopTime / nodeSize);

                // The reel is jumped to the node tailItemCount places past the result, wrapped by
                // the node count. With 10 nodes and a result at order 7, it lands on (7 + 4) % 10
                // = 1, and the ease-out then covers those 4 nodes.
                int moveToItem = resultItemOrder + tailItemCount;
                moveToItem = moveToItem % resourceOrderDict.Count;

                // Counts whole laps already scrolled, e.g. a clip offset of −2340 gives 23 nodes
                // and 2 laps of 10. The reset position subtracts those laps so the jump stays
                // within the current lap.
                int currentScrollViewMoveCount = Mathf.RoundToInt(-slotScrollViews[i].panel.clipOffset.y / nodeSize);
                int currentScrollViewMoveLoopCount = currentScrollViewMoveCount / resourceOrderDict.Count;

                Vector2 resetPosition = new Vector2(0, -(resourceOrderDict.Count - moveToItem - currentScrollViewMoveLoopCount * resourceOrderDict.Count) * nodeSize);
                Vector2 offset = resetPosition + slotScrollViews[i].panel.clipOffset;

                slotScrollViews[i].MoveRelative(offset);
                // The tween starts from 0, so the stored delta base must restart at 0 as well.
                slotMoveRelatives[i] = 0;

                // Eases the grid value from 0 to −tailItemCount × nodeSize over the stop time;
                // OnTweenValueUpdate turns each step into a reel move.
                TweenValue tween = TweenValue.Begin(slotGrids[i].gameObject, slotStopTime, -tailItemCount * nodeSize);
                tween.from = 0;
                tween.method = UITweener.Method.EaseOut;

                // The update handler is not one-shot and is removed in OnTweenValueFinished.
                // TweenValue.Begin reuses the tweener on the grid, so a leftover handler would
                // move the reel twice on the next stop.
                EventDelegate.Add(tween.onUpdate, OnTweenValueUpdate);
                EventDelegate.Add(tween.onFinished, OnTweenValueFinished, true);
            }
        }
    }

    public void Init()
    {
        // The machine starts hidden; the prefab is loaded once and kept across calls.
        this.gameObject.SetActive(false);

        apCostLabel.text = string.Format(LocalizationTool.GetText("ap_recover_info"), Constant.AP_COST_OF_STROLL);
        
        if (nodePrefab == null)
        {
            nodePrefab = Resources.Load("Prefab/RandomEventTigerMachineNode") as GameObject;
        }

        // The arrays are sized by the number of scroll views, and the order map starts empty for
        // GenerateItem to fill.
        resourceOrderDict = new Dictionary<ResourceId, int>(GameSystem.Resources.Count);

        slotMoveRelatives = new float[slotScrollViews.Length];
        slotRunTimers = new float[slotScrollViews.Length];
        slotEndRolls = new bool[slotScrollViews.Length];

        starVFX.SetActive(false);

        GenerateItem();

        // Each city level change rebuilds the reels, since unlocked resources and events depend on
        // the level.
        City.Instance.Event_LevelChanged += delegate
        {
            RecycleAllItem();
            GenerateItem();
        };
    }

    private void RecycleAllItem()
    {
        // GenerateItem adds every id again, and Dictionary.Add would throw on a key left over from
        // the last build.
        resourceOrderDict.Clear();

        foreach (List<GameObject> items in slotItems)
        {
            foreach (GameObject item in items)
            {
                // Nodes are parked under the recycle transform and pooled instead of destroyed.
                item.transform.parent = recycle;
            }

            recycledItems.AddRange(items);
            items.Clear();
        }
    }

    private void GenerateItem()
    {
        int itemOrder = 0;
        int slotIndex = 0;

        foreach (Resource resource in GameSystem.Resources.Values)
        {
            // First pass: resources unlocked at the current city level with a positive pickup
            // weight, plus Civilian always. Each gets the next order index and one node on every
            // reel.
            if (resource.ResourceData.CityLevel <= City.CityLevel)
            {
                if (resource.ResourceData.PickupWeight > 0 || resource.Id == ResourceId.Civilian)
                {
                    resourceOrderDict.Add(resource.Id, itemOrder);

                    slotIndex = 0;
                    foreach (UIGrid slotGrid in slotGrids)
                    {
                        GameObject nodeGo = null;

                        // Pooled nodes are taken from the end of the list and reparented, with
                        // scale reset to 1.
                        if (recycledItems.Count > 0)
                        {
                            nodeGo = recycledItems[recycledItems.Count - 1];
                            recycledItems.RemoveAt(recycledItems.Count - 1);

                            nodeGo.transform.parent = slotGrid.transform;
                            nodeGo.transform.localScale = Vector3.one;
                        }
                        else
                        {
                            nodeGo = NGUITools.AddChild(slotGrid.gameObject, nodePrefab);                            
                        }

                        RandomEventTigerMachineNode node = nodeGo.GetComponent<RandomEventTigerMachineNode>();
                        // Zero-padded names such as 07.node make SortAlphabetically order the
                        // nodes by their order index.
                        node.name = string.Format("{0:D2}.node", itemOrder);

                        if (resource.Id == ResourceId.Civilian)
                        {
                            // Civilian is shown with the hero node sprite rather than its own
                            // resource sprite.
                            node.NodeSpriteName = "tiger_machine_node_hero";
                        }
                        else
                        {
                            node.NodeSpriteName = resource.SpriteNameText;
                        }
                        slotItems[slotIndex].Add(nodeGo);

                        slotIndex++;
                    }

                    itemOrder++;
                }
            }
        }

        Dictionary<ResourceId, RandomEventType> idTypeDict = new Dictionary<ResourceId, RandomEventType>();
        idTypeDict.Add(ResourceId.Robber, RandomEventType.FindRobber);
        idTypeDict.Add(ResourceId.Hammer, RandomEventType.FinishBuild);
        idTypeDict.Add(ResourceId.Discount, RandomEventType.ShopDiscount);
        idTypeDict.Add(ResourceId.KillRobber, RandomEventType.KillRobber);
        idTypeDict.Add(ResourceId.GetTask, RandomEventType.GetTask);
        idTypeDict.Add(ResourceId.SecretShop, RandomEventType.SecretShopShow);

        // Second pass: event icons are added after all resources, each only if its event's city
        // level is unlocked.
        foreach (ResourceId resourceId in idTypeDict.Keys)
        {
            EventData eventData = DataManager.GetEventData(idTypeDict[resourceId]);

            if (eventData.CityLevel <= City.CityLevel)
            {
                resourceOrderDict.Add(resourceId, itemOrder);

                slotIndex = 0;
                foreach (UIGrid slotGrid in slotGrids)
                {
                    GameObject nodeGo = null;
                    if (recycledItems.Count > 0)
                    {
                        nodeGo = recycledItems[recycledItems.Count - 1];
                        recycledItems.RemoveAt(recycledItems.Count - 1);

                        nodeGo.transform.parent = slotGrid.transform;
                        nodeGo.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        nodeGo = NGUITools.AddChild(slotGrid.gameObject, nodePrefab);                        
                    }

                    RandomEventTigerMachineNode node = nodeGo.GetComponent<RandomEventTigerMachineNode>();
                    node.name = string.Format("{0:D2}.node", itemOrder);
                    node.NodeSpriteName = string.Format("resource_{0}", (int)resourceId);
                    slotItems[slotIndex].Add(nodeGo);

                    slotIndex++;
                }

                itemOrder++;
            }
        }

        int scrollViewIndex = 0;
        foreach (UIGrid slotGrid in slotGrids)
        {
            // After filling, each grid is laid out, its panel and bounds are refreshed, the view
            // is reset, and the wrap content is sorted into name order.
            slotGrid.Reposition();

            slotScrollViews[scrollViewIndex].panel.Invalidate(true);
            slotScrollViews[scrollViewIndex].InvalidateBounds();
            slotScrollViews[scrollViewIndex].ResetPosition();

            slotGrid.GetComponent<UIWrapContent>().SortAlphabetically();

            scrollViewIndex++;
        }
    }

    /// <summary>
    /// Every result id must be in resourceOrderDict, or the stop handling throws. Timers are
    /// runTime × runSpeedFactor + index × slotStopDelay; for example, runTime 2 in normal mode
    /// gives 2, 3 and 4 seconds.
    /// </summary>
    public void StartRoll(ResourceId[] slotResults, float runTime)
    {
        this.transform.localScale = Vector3.one;

        int scrollViewIndex = 0;
        foreach (UIScrollView scrollView in slotScrollViews)
        {
            scrollView.ResetPosition();
            RandomScrollViewPos(scrollView);
            slotRunTimers[scrollViewIndex] = runTime * runSpeedFactor + scrollViewIndex * slotStopDelay;
            slotEndRolls[scrollViewIndex] = false;
            // The clip is taller while spinning and shrinks back to one node height when each reel
            // stops.
            slotPanels[scrollViewIndex].SetRect(0, 0, 128, 146);
            scrollViewIndex++;
        }

        isStartRoll = true;
        // Results are kept for Update, PlayBigPrizeVFX2 and HideAfterDelay, so those methods need
        // StartRoll to have run first.
        this.slotResults = slotResults;
    }

    public void PlayBigPrizeVFX1()
    {
        starVFX.SetActive(true);
    }

    /// <summary>
    /// Pulses each reel's result node between scale 1 and 1.2 every 0.25 s in ping-pong until
    /// HideAfterDelay removes the tweens.
    /// </summary>
    public void PlayBigPrizeVFX2()
    {
        int slotIndex = 0;
        foreach (ResourceId resultId in slotResults)
        {
            int resultItemOrder = resourceOrderDict[resultId];
            TweenScale tween = TweenScale.Begin(slotItems[slotIndex][resultItemOrder], 0.25f, Vector3.one * 1.2f);
            tween.from = Vector3.one;
            tween.style = UITweener.Style.PingPong;

            slotIndex++;
        }
    }

    private void RandomScrollViewPos(UIScrollView scrollView)
    {
        // Starts each reel at a random number of nodes, from 0 up to the node count of a reel.
        int tailItemCount = GOLib.Tool.RandomTool.IntRange(0, slotItems[0].Count);
        scrollView.MoveRelative(new Vector3(0, -tailItemCount * nodeSize, 0));
    }

    /// <summary>
    /// Finds the reel whose grid owns the running tween, then moves that reel by the change since
    /// the last update.
    /// </summary>
    private void OnTweenValueUpdate()
    {
        int slotIndex = 0;
        foreach (UIGrid grid in slotGrids)
        {
            if (grid.gameObject == UITweener.current.gameObject)
            {
                break;
            }

            slotIndex++;
        }

        float deltaPosition = (UITweener.current as TweenValue).value;

        float move = deltaPosition - slotMoveRelatives[slotIndex];
        slotMoveRelatives[slotIndex] = deltaPosition;

        slotScrollViews[slotIndex].MoveRelative(new Vector3(0, move, 0));
    }

    /// <summary>
    /// Plays the reel-stop sound for each reel, and raises Event_RollEnd only when the last reel
    /// finishes.
    /// </summary>
    private void OnTweenValueFinished()
    {
        int slotIndex = 0;
        foreach (UIGrid grid in slotGrids)
        {
            if (grid.gameObject == UITweener.current.gameObject)
            {
                if (slotIndex == slotScrollViews.Length - 1)
                {
                    if (Event_RollEnd != null)
                    {
                        Event_RollEnd();
                    }
                }

                break;
            }

            slotIndex++;
        }

        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_tiger_machine);

        EventDelegate.Remove((UITweener.current as TweenValue).onUpdate, OnTweenValueUpdate);
    }

    public void HideAfterDelay(float delay, bool isAuto = false)
    {
        // A TweenValue from 0 to 1 on this object serves only as a timer of delay seconds.
        TweenValue tween = TweenValue.Begin(this.gameObject, delay, 1);
        tween.from = 0;

        EventDelegate.Add(tween.onFinished, delegate
        {
            closeScript.Close();
            starVFX.SetActive(false);

            int slotIndex = 0;
            foreach (ResourceId resultId in slotResults)
            {
                int resultItemOrder = resourceOrderDict[resultId];
                // Removes the ping-pong scale tweens added by PlayBigPrizeVFX2 from the result
                // nodes.
                TweenScale scaler = slotItems[slotIndex][resultItemOrder].GetComponent<TweenScale>();
                if (scaler != null)
                {
                    GameObject.DestroyImmediate(scaler);
                }

                slotIndex++;
            }

            if (Event_Close != null)
            {
                // The black mask is only toggled when Event_Close has a listener: shown for
                // automatic closes, hidden otherwise.
                if (isAuto)
                {
                    UISystem.Instance.cityUI.blackMask.gameObject.SetActive(true);
                }
                else
                {
                    UISystem.Instance.cityUI.blackMask.gameObject.SetActive(false);
                }

                Event_Close();
            }
        }, true);
    }

    /// <summary>
    /// Takes effect on the next StartRoll. With runTime 2, fast mode gives timers of 0.6, 1.1 and
    /// 1.6 seconds instead of 2, 3 and 4.
    /// </summary>
    public void SetFastRollMode(bool isFast)
    {
        if (isFast)
        {
            slotStopDelay = 0.5f;
            runSpeedFactor = 0.3f;
        }
        else
        {
            slotStopDelay = 1.0f;
            runSpeedFactor = 1.0f;
        }
    }
}
