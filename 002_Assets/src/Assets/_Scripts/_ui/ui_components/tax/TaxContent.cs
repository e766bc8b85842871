/*
 * Collects city taxes from the server and plays the reveal of the result. Init must run first: it
 * loads the row prefab, hides the tax button and subscribes to the player's tax timer event.
 * CollectTaxesOnClick sends the request, and its callback turns the reply into TaxInfo records.
 * The callback then assigns each record to a pooled TaxInfoItem row in the detail grid, credits
 * the resources and opens the general page. DetailPageShow and ClosePage reuse the totals and
 * records stored by that callback, and ClosePage reverses whichever page's tweens are running,
 * deactivating the page when they end.
 */
using GOLib.Tool;
using SimpleJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TaxInfo
{
    public int uid;
    public int subCityLevel;
    public string subCityName;
    public int gold;
    public int diamond;
    public bool isDouble;
}

public class TaxContent : MonoBehaviour
{
    public static int GENERAL_PANEL_FINAL_WIDTH = 700;
    /// <summary>
    /// Upper bound on the detail panel height computed in DetailPageShow; the panel grows with the
    /// row count up to this value.
    /// </summary>
    public static int DETAIL_PANEL_FINAL_HEIGHT = 900;

    // static content :title, summary
    public static int DETAIL_PANEL_STATIC_CONTENT_HEIGHT = 150;

    public GameObject cityTaxButton;
    public UIGrid cityLevelUpAndTaxGrid;

    public GameObject generalPage;
    public UILabel generalTaxSummaryLabel;
    public GeneralTaxInfoItem generalGoldItem;
    public GeneralTaxInfoItem generalDiamondItem;
    public TweenPosition generalScrollLeft;
    public TweenPosition generalScrollRight;
    public UISprite generalDiaoChanSprite;
    public TweenAlphaAddon generalEffect;
    public GameObject generalVFXStar;

    // detail page


    public TweenAlpha detailAlphaAnimateInfo;
    public GameObject detailPage;
    public UIGrid detailGrid;
    public TweenPosition detailScrollTop;
    public TweenPosition detailScrollBottom;
    public UIPanel detailGridPanel;
    public UILabel detailTaxSummary;
    private GameObject detailTaxInfoPrefab;
    /// <summary>
    /// Totals from the last successful collection, shown by GeneralPageShow; they come from the
    /// reply's getGold/getDiamond fields, not from summing the rows.
    /// </summary>
    private int totalTaxGold;
    private int totalTaxDiamond;
    /// <summary>
    /// One record per sub-city in the last reply; its count feeds both summary labels and the
    /// detail panel height.
    /// </summary>
    private List<TaxInfo> taxInfoList = new List<TaxInfo>();
    /// <summary>
    /// Pool of row components that only grows; rows beyond the current record count are kept but
    /// deactivated.
    /// </summary>
    private List<TaxInfoItem> taxInfoItemList = new List<TaxInfoItem>();


    public void Init()
    {
        detailTaxInfoPrefab = Resources.Load("Prefab/TaxInfoItem") as GameObject;

        cityTaxButton.SetActive(false);

        detailScrollTop.method = UITweener.Method.EaseIn;
        detailScrollBottom.method = UITweener.Method.EaseIn;

        Player.Instance.Event_TaxTimerUpdate += TaxTimerUpdate;
    }

    void TaxTimerUpdate()
    {
        // Once the countdown reaches zero the grid is flagged to re-lay out its children on its
        // next update.
        if (Player.TaxTimer <= 0)
        {
            cityLevelUpAndTaxGrid.repositionNow = true;
        }
    }

    public void CollectTaxesOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        NetworkManager.CollectTaxes(CellectTaxesCallback);
    }

    void CellectTaxesCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("CellectTaxesCallback --------------- with code:{0} data:{1}", code, data));

        // Nothing changes on a non-OK code: the lists, totals, resources and pages stay as they
        // were.
        if (NetworkManager.CODE_OK == code)
        {
            // time
            GameSystem.LastTaxesTime = Convert.ToDouble(data["taxesTime"]) / 1000;
            // The server time arrives in milliseconds and is stored in seconds; remaining time =
            // last collection + interval - now, e.g. 1000 + 3600 - 1060 = 3540 s.
            Player.TaxTimer = (float)(GameSystem.LastTaxesTime - GameSystem.GetCurrentServerTime() + Constant.COLLECT_TAX_INTERVAL_OLD);

            // subs must be a JSON array of objects; the as-cast and the foreach rely on that
            // shape.
            JsonArray taxInfo = data["subs"] as JsonArray;
            taxInfoList.Clear();

            int counter = 0;
            foreach (JsonObject taxInfoJsonObject in taxInfo)
            {
                TaxInfo taxInfoObject = new TaxInfo();
                taxInfoObject.uid = Convert.ToInt32(taxInfoJsonObject["uid"]);
                taxInfoObject.subCityLevel = Convert.ToInt32(taxInfoJsonObject["subLevel"]);
                taxInfoObject.subCityName = Convert.ToString(taxInfoJsonObject["subNick"]);
                taxInfoObject.gold = Convert.ToInt32(taxInfoJsonObject["gold"]);
                taxInfoObject.diamond = Convert.ToInt32(taxInfoJsonObject["diamond"]);
                // Only the value 1 counts as doubled; any other number is false.
                taxInfoObject.isDouble = Convert.ToInt32(taxInfoJsonObject["isDouble"]) == 1 ? true : false;

                // need a new item to present
                TaxInfoItem item;
                // Reuses the pooled row at this position when one exists, e.g. with 5 rows pooled
                // and 3 records, rows 0-2 are reused and rows 3-4 are hidden by the loop below.
                if (counter < taxInfoItemList.Count)
                {
                    item = taxInfoItemList[counter];
                    taxInfoItemList[counter].gameObject.SetActive(true);
                }
                else
                {
                    item = AddNewTaxInfoItemToList();
                }

                taxInfoList.Add(taxInfoObject);

                item.TaxInfo = taxInfoObject;
                counter++;
            }

            // hide unused items
            for (; counter < taxInfoItemList.Count; counter++)
            {
                taxInfoItemList[counter].gameObject.SetActive(false);
            }

            // The set of active rows may have changed, so the grid must re-lay them out.
            detailGrid.repositionNow = true;

            totalTaxGold = Convert.ToInt32(data["getGold"]);
            totalTaxDiamond = Convert.ToInt32(data["getDiamond"]);

            // update resources
            GameSystem.ChangeResourceCount(ResourceId.Gold, totalTaxGold);
            Player.YuanBao += totalTaxDiamond;

            GeneralPageShow();

            cityTaxButton.SetActive(false);

            cityLevelUpAndTaxGrid.repositionNow = true;
        }
    }

    public void GeneralPageShow()
    {
        generalPage.SetActive(true);
        generalVFXStar.SetActive(false);
        // The localized summary text takes the sub-city count as its {0} argument.
        generalTaxSummaryLabel.text = string.Format(LocalizationTool.GetText("tax_summary"), taxInfoList.Count);
        generalGoldItem.UpdateGeneralTaxInfoItem(ResourceId.Gold, totalTaxGold, 0.4f);
        generalDiamondItem.UpdateGeneralTaxInfoItem(ResourceId.Diamond, totalTaxDiamond, 0.4f);

        generalScrollLeft.ResetToBeginning();
        generalScrollLeft.PlayForward();

        generalScrollRight.ResetToBeginning();
        generalScrollRight.PlayForward();

        // Added as one-shot, so repeated shows do not pile up handlers; the star and sound fire
        // once when the left scroll finishes opening.
        EventDelegate.Add(generalScrollLeft.onFinished, () =>
        {
            generalVFXStar.SetActive(true);
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_tax_1);
        }, true);

        TweenAlpha generalDiaoChanSpriteAlphaTweener = generalDiaoChanSprite.GetComponent<TweenAlpha>();
        generalDiaoChanSpriteAlphaTweener.ResetToBeginning();
        generalDiaoChanSpriteAlphaTweener.delay = 0.2f;
        generalDiaoChanSpriteAlphaTweener.PlayForward();

        TweenPosition generalDiaoChanSpritePositionTweener = generalDiaoChanSprite.GetComponent<TweenPosition>();
        generalDiaoChanSpritePositionTweener.ResetToBeginning();
        generalDiaoChanSpritePositionTweener.method = UITweener.Method.EaseOut;
        generalDiaoChanSpriteAlphaTweener.delay = 0.2f;
        generalDiaoChanSpritePositionTweener.PlayForward();

        generalEffect.PlayForward();
    }

    public void DetailPageShow()
    {
        // Anchors follow the widget every frame while the panel animates, and they go back to
        // start-only updates when the grid fade-in ends.
        detailGrid.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnUpdate;
        detailTaxSummary.text = string.Format(LocalizationTool.GetText("tax_summary"), taxInfoList.Count);

        // Example: with a 80-unit cell, 3 rows give 150 + 240 = 390, so the scrolls move to ±195;
        // 10 rows give 950, which is clamped to 900.
        float detailPanelFinalHeight = Mathf.Clamp(DETAIL_PANEL_STATIC_CONTENT_HEIGHT + taxInfoList.Count * (detailGrid).cellHeight , 0, DETAIL_PANEL_FINAL_HEIGHT);
        detailScrollTop.to = new Vector3(0, detailPanelFinalHeight / 2, 0);
        detailScrollBottom.to = new Vector3(0, -detailPanelFinalHeight / 2, 0);

        detailScrollTop.ResetToBeginning();
        detailScrollTop.PlayForward();

        detailScrollBottom.ResetToBeginning();
        detailScrollBottom.PlayForward();

        detailAlphaAnimateInfo.ResetToBeginning();
        detailAlphaAnimateInfo.PlayForward();

        detailGridPanel.alpha = 0f;
        // Begin starts a 0.7 s fade to full alpha; the start value and a 0.3 s delay are then set
        // so the rows appear after the scrolls begin to open.
        TweenAlpha detailGridAlphaTweener = TweenAlpha.Begin(detailGridPanel.gameObject, 0.7f, 1f);
        detailGridAlphaTweener.from = 0f;
        detailGridAlphaTweener.delay = 0.3f;

        EventDelegate.Add(detailGridAlphaTweener.onFinished, () =>
        {
            detailGrid.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnStart;
        });

        detailPage.SetActive(true);
        generalPage.SetActive(false);
    }

    TaxInfoItem AddNewTaxInfoItemToList()
    {
        GameObject taxInfoItemGo = NGUITools.AddChild(detailGrid.gameObject, detailTaxInfoPrefab);

        TaxInfoItem taxInfoItem = taxInfoItemGo.GetComponent<TaxInfoItem>();
        taxInfoItemGo.name = (taxInfoItemList.Count - 1).ToString();
        taxInfoItemList.Add(taxInfoItem);

        return taxInfoItem;
    }

    public void ClosePage()
    {
        // The detail page is checked first, so it is the one closed if both were active.
        if (detailPage.activeSelf)
        {
            detailScrollTop.PlayReverse();
            detailScrollBottom.PlayReverse();
            detailAlphaAnimateInfo.PlayReverse();
            EventDelegate.Add(detailScrollTop.onFinished, () =>
            {
                detailPage.SetActive(false);
            }, true);
        }
        else if (generalPage.activeSelf)
        {
            generalScrollLeft.PlayReverse();
            generalScrollRight.PlayReverse();
            generalEffect.PlayReverse();
            // Delays are cleared so the reverse starts at once instead of waiting like the opening
            // did.
            generalDiaoChanSprite.GetComponent<TweenAlpha>().delay = 0f;
            generalDiaoChanSprite.GetComponent<TweenPosition>().delay = 0f;
            generalDiaoChanSprite.GetComponent<TweenAlpha>().PlayReverse();
            generalDiaoChanSprite.GetComponent<TweenPosition>().PlayReverse();
            EventDelegate.Add(generalScrollLeft.onFinished, () =>
            {
                generalPage.SetActive(false);
            }, true);
        }
    }
}
