/*
 * Reacts to dressing room page changes by retitling the category and tinting the shelves image
 * with that page's color. It subscribes to the controller in Awake and unsubscribes in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DressingRoomCategory : MonoBehaviour
{
    [SerializeField]
    Text title;
    [SerializeField]
    UIDressingRoom controller;
    [SerializeField]
    Image shelvesImage;
    [Serializable]
    public struct PageColor
    {
        public SuitCategory category;
        public Color color;
    }

    public List<PageColor> pageColors = new List<PageColor>();

    public List<SuitCategory> pages = new List<SuitCategory>();
    private void Awake()
    {
        controller.onChangePage += OnChangePage;
    }

    private void OnDestroy()
    {
        controller.onChangePage -= OnChangePage;
    }

    /// <summary>
    /// Page data is looked up by index in the rarity data. A Localize component on the title gets a
    /// localization term; otherwise the raw category enum name is shown. Without rarity data, it
    /// only logs.
    /// </summary>
    private void OnChangePage(int pageIndex, int pageNums)
    {
        if (BobSuitsManager.Instance.GetRarityData() != null)
        {
            SuitsRarityData.PageData page = BobSuitsManager.Instance.GetRarityData().GetPageByIndex(pageIndex);
            if (title.GetComponent<I2.Loc.Localize>())
                title.GetComponent<I2.Loc.Localize>().Term = SuitsRarityData.GetCategoryTermPage(page.category);
            else
                title.text = page.category.ToString();
            ChangeColor(page.color);
        }
        else
        {
            Debug.Log("  -- Error DressingRoomCategory.OnChangePage");
        }
    }

    private void ChangeColor(Color c)
    {
        // Tweens the shelves tint to the page color over half a second rather than switching
        // instantly.
        LeanTween.color(shelvesImage.rectTransform, c, 0.5f);
    }
}
