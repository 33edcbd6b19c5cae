/*
 * Slides a popup's child named plashka in from above and back out with LeanTween, deactivating the
 * popup once the panel has left.
 */
using UnityEngine;

public class BasePopup : MonoBehaviour
{
    Transform plashka;

    void Awake()
    {
        plashka = transform.Find("plashka");
    }

    // Update is called once per frame
    void Update()
    {
    }

    public virtual void Close(float delay)
    {
        LeanTween.moveLocalY(plashka.gameObject, Screen.height * 2f, 1f).setEase(LeanTweenType.easeInBack).setOnComplete(Hide).setDelay(delay);

    }

    void Hide()
    {
        gameObject.SetActive(false);
    }

    public virtual void Show(float delay)
    {
        gameObject.SetActive(true);
        // The panel starts at twice the screen height so it drops into place at local Y 0.
        plashka.setY(Screen.height * 2f);
        LeanTween.moveLocalY(plashka.gameObject, 0f, 1f).setEase(LeanTweenType.easeOutBack).setDelay(delay);
    }
}
