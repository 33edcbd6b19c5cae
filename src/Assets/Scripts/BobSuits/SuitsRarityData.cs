/*
 * Groups catalogue suits into pages of countOnPage consecutive entries, each page carrying a
 * category, color, random weight and price. A suit's page is found from its index in
 * BobSuitsManager's list. An out-of-range lookup logs and returns a Common, white page with weight
 * 1 and price 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuitsRarityData : MonoBehaviour {
    
    [System.Serializable]
    public struct PageData{
        public SuitCategory category;
        public Color color;
        public float randomChance;
        public int suitPrice;
    }

    public int countOnPage = 5;
    public List<PageData> pages = new List<PageData>();


    public PageData GetPageBySuitIndex(int suitIndex){
        int pageIndex = GetPageIndexBySuitIndex(suitIndex);
        if (pages != null && pageIndex >= 0 && pageIndex < pages.Count){
            return pages[pageIndex];
        }
        Debug.Log("  --  Error: SuitsRarityData.GetPageBySuitIndex");
        return CreateEmptyPageData();
    }

    public PageData GetPageBySuit(BobSuit suit){
        int suitIndex = BobSuitsManager.Instance.GetIndexBySuit(suit);
        if (suitIndex >= 0){
            return GetPageBySuitIndex(suitIndex);
        }
        
        Debug.Log("  --  Error: SuitsRarityData.GetPageBySuit");
        return CreateEmptyPageData();
    }

    public PageData GetPageByIndex(int pageIndex){
        if (pageIndex >= 0 && pageIndex < pages.Count){
            return pages[pageIndex];
        }

        Debug.Log("  --  Error: SuitsRarityData.GetPageByIndex");
        return CreateEmptyPageData();
    }

    protected int GetPageIndexBySuitIndex(int suitIndex){
        // suitIndex / countOnPage is already integer division, so suit 12 with 5 per page lands on
        // page 2. A countOnPage of zero throws DivideByZeroException.
        return Mathf.FloorToInt(suitIndex / countOnPage);
    }

    protected PageData CreateEmptyPageData(){
        return new PageData{
            category = SuitCategory.Common,
            color = Color.white,
            randomChance = 1f
        };
    }

    public static string GetCategoryTermPage(SuitCategory category){
        // Builds a term key such as "categoryCommon"; the slot machine variant appends "One".
        return "category" + category.ToString();
    }

    public static string GetCategoryTermSlotMachine(SuitCategory category){
        return "category" + category.ToString() + "One";
    }
}
