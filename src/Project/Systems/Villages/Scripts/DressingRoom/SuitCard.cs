/*
 * Shows one suit in the dressing room: a preview through BobSuitsControllerUI, its price, and a
 * buy button that is visible only while the suit is not owned. Clicks on the buy button and
 * OnPressed pass the suit to the UIDressingRoom above in the hierarchy. Setup must run before
 * either click, because it stores the suit. The standard suit is always treated as bought.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class SuitCard : MonoBehaviour
{
    private BobSuit mainSuit;

    [SerializeField]
    private Text priceText;

    [SerializeField]
    private bool _bought = false;

    public bool useGrayScale;

    public SkeletonGraphic skeleton;

    public Material boughtMaterial;

    public Material grayScaleMaterial;

    void Start()
    {
        Button button = transform.Find("Button").GetComponent<Button>();
        button.onClick.AddListener(BuyButton);

    }

    public void BuyButton()
    {
        GetComponentInParent<UIDressingRoom>().BuyButtonCard(mainSuit);
    }

    public void OnPressed()
    {
        GetComponentInParent<UIDressingRoom>().PressedCard(mainSuit, _bought);
    }

    /// <summary>
    /// The card owns its bought flag; UpdateCard later changes only that flag, the button and the
    /// material, while the preview and price keep their Setup values.
    /// </summary>
    public void Setup(SuitMarket suit, bool bought)
    {
        _bought = bought;
        mainSuit = suit.suit;
        if (suit.suit.suitName == BobSuits.standard)
        {
            _bought = true;
        }
        GetComponentInChildren<BobSuitsControllerUI>().UpdateSuit(suit.suit, true);
        priceText.text = BobSuitsManager.Instance.GetSuitPrice(suit).ToString();
        transform.Find("Button").gameObject.SetActive(!_bought);
        UpdateSkeletonMaterial(_bought);
    }

    public void UpdateCard(bool bought)
    {
        _bought = bought;
        if (mainSuit.suitName == BobSuits.standard)
        {
            _bought = true;
        }
        transform.Find("Button").gameObject.SetActive(!_bought);

        UpdateSkeletonMaterial(_bought);
    }

    public BobSuit GetSuit()
    {
        return mainSuit;
    }

    /// <summary>
    /// Moves shared light objects into this card at the placeholder positions, with the back light
    /// first so it draws behind and the front light last so it draws on top.
    /// </summary>
    public void SetLight(Transform lightBack, Transform lightFront)
    {
        Transform btClone = transform.Find("Image/lightBack");
        Transform ftClone = transform.Find("Image/lightFront");

        lightBack.SetParent(btClone.parent, false);
        lightBack.localPosition = btClone.localPosition;
        lightBack.SetAsFirstSibling();

        lightFront.SetParent(ftClone.parent, false);
        lightFront.localPosition = ftClone.localPosition;
        lightFront.SetAsLastSibling();
    }

    /// <summary>
    /// Swaps the skeleton material only when grayscale is enabled and all three references are set;
    /// otherwise the material is left unchanged.
    /// </summary>
    protected void UpdateSkeletonMaterial(bool bought)
    {
        if (useGrayScale && skeleton && boughtMaterial && grayScaleMaterial)
        {
            if (bought)
            {
                skeleton.material = boughtMaterial;
            }
            else
            {
                skeleton.material = grayScaleMaterial;
            }
        }
    }
}
