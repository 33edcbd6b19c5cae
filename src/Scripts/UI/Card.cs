/*
 * A shop card fills its labels from a serialized Goods entry and passes clicks to the
 * ShopController among its parents. Start wires the child button ButtonShopCard to BuyButton, then
 * fills text by goodsType: the coin price for default and rewarded-video cards, the localized
 * store price for in-app cards, and the item count for all three.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardShopButton : MonoBehaviour
{
	public GoodsType goodsType;
	[SerializeField] private Goods mainGoods;

	private void Start()
	{
		transform.Find("ButtonShopCard").GetComponent<Button>()
            .onClick.AddListener(BuyButton);
		SetupByGoods();
	}
    
	private void SetupByGoods()
	{
		// Without a Goods asset the labels keep their prefab text.
		if (mainGoods == null)
		{
			return;
		}
		switch (goodsType)
		{
			case GoodsType.DEFAULT:
				// Zero or negative values leave the matching label unchanged.
				if (mainGoods.coins > 0)
				{
					transform.Find("ButtonShopCard/Image_Text/Text").GetComponent<Text>().text = mainGoods.coins.ToString();
				}

				if (mainGoods.count > 0)
				{
					transform.Find("Text").GetComponent<Text>().text = mainGoods.count.ToString();
				}

				break;
			case GoodsType.INNAP:
				Debug.Log(mainGoods.id);
				if (mainGoods.count > 0)
				{
					transform.Find("Text").GetComponent<Text>().text = mainGoods.count.ToString();
				}
				// The price text comes from the in-app service, keyed by the goods id, not from
				// the coins field.
				transform.Find("ButtonShopCard/Sign_Text/Text").GetComponent<Text>().text = GameModel.GetInstance().inApp.GetLocalizedPrice(mainGoods.id);
				break;
            case GoodsType.REWARDED_VIDEO:
                if (mainGoods.coins > 0)
                {
                    transform.Find("ButtonShopCard/Image_Text/Text").GetComponent<Text>().text = mainGoods.coins.ToString();
                }

                if (mainGoods.count > 0)
                {
                    transform.Find("Text").GetComponent<Text>().text = mainGoods.count.ToString();
                }
                break;
            default:
				break;
		}
	}

	public void BuyButton()
	{
		// Passing this card lets ShopController read its goodsType and Goods and keep it as the
		// active card.
		GetComponentInParent<ShopController>().BuyCard(this);
	}

	public Goods GetGoods()
	{
		return mainGoods;
	}
}
