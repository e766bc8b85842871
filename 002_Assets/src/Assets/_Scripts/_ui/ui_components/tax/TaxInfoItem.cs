/*
 * Fills one tax row from a TaxInfo through its setter. The title is built from the sub-city name,
 * class text and level name. The player's own entry gets a fixed note and the tax_detail_1 format;
 * others get a randomly chosen note variant and the tax_detail_2 format, with doubled entries
 * using separate note keys in both cases. Assigning null stores null but leaves the labels showing
 * the previous values.
 */
using UnityEngine;
using GOLib.Tool;

public class TaxInfoItem : MonoBehaviour
{
    public UILabel goldLabel;
    public UILabel diamondLabel;
    public UILabel subCityInfoLabel;
    private TaxInfo taxInfo;

    public TaxInfo TaxInfo
    {
        set
        {
            taxInfo = value;

            if (taxInfo != null)
            {
                // Example shape: name, then class text, then the level name in parentheses.
                string titleText = string.Format("{0}{1}({2})", taxInfo.subCityName, City.GetCityClassText(taxInfo.subCityLevel), City.GetCityLevelNameText(taxInfo.subCityLevel));
                string noteText = null;

                if (taxInfo.uid == Player.UID)
                {
                    if (taxInfo.isDouble)
                    {
                        noteText = string.Format("{0}{1}", titleText, LocalizationTool.GetText("tax_note2"));
                    }
                    else
                    {
                        noteText = string.Format("{0}{1}", titleText, LocalizationTool.GetText("tax_note1"));
                    }
                    subCityInfoLabel.text = string.Format(LocalizationTool.GetText("tax_detail_1"), noteText);
                }
                else
                {
                    if (taxInfo.isDouble)
                    {
                        // A random variant is drawn on every assignment, so the same record can
                        // show a different note each time it is set.
                        int noteIndex = RandomTool.IntRange(1, Constant.LOC_TAX_NOTE4_MAX_NUMBER);
                        noteText = string.Format("{0}{1}", titleText, LocalizationTool.GetText(string.Format("tax_note4_{0}", noteIndex)));
                    }
                    else
                    {
                        int noteIndex = RandomTool.IntRange(1, Constant.LOC_TAX_NOTE3_MAX_NUMBER);
                        noteText = string.Format("{0}{1}", titleText, LocalizationTool.GetText(string.Format("tax_note3_{0}", noteIndex)));
                    }
                    subCityInfoLabel.text = string.Format(LocalizationTool.GetText("tax_detail_2"), noteText);
                }

                goldLabel.text = (taxInfo.isDouble ? taxInfo.gold.ToString() : taxInfo.gold.ToString());
                diamondLabel.text = (taxInfo.isDouble ? taxInfo.diamond.ToString() : taxInfo.diamond.ToString());
            }
        }
        get
        {
            return taxInfo;
        }
    }

    // Use this for initialization
    void Start()
    {

    }
}
