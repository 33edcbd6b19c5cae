/*
 * Opens a firefly panel when the button is pressed and passes the panel's send event on to
 * OnPressFireflyButton. Awake makes sure a Firefly exists, loading it from resources, starting it
 * and parenting it under level_container/characters when that path is found. fireflyProcess stops
 * another panel from opening until the panel cancels or SetEndOfFly is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_FireflyButton : MonoBehaviour
{
	public System.Action OnPressFireflyButton;
	public System.Action OnEndFly;
	GameObject fireflyPanel;
	/// <summary>
	/// True from the moment the panel opens until cancel or the end of the fly; presses in that
	/// time are ignored.
	/// </summary>
	bool fireflyProcess = false;

	public void PressFireflyButton()
	{
		Debug.Log("OnPressFireflyButtton");
		if (!fireflyProcess)
		{
			CreateFireflyPanel();
		}
	}

	private void Awake() {
		if (FindObjectOfType<Firefly>() == null)
		{
			// The spawned Firefly is configured and its Start is called directly, so it is ready
			// within this Awake.
			GameObject fireflyObj = (GameObject)Instantiate(Resources.Load("Prefabs/Characters/Firefly"));
			fireflyObj.GetComponent<Firefly>().configurateItem();
			fireflyObj.GetComponent<Firefly>().Start();
			GameObject levelContainer = GameObject.Find("level_container");
			if(levelContainer != null) {
				Transform charactersRoot = levelContainer.transform.Find("characters");
				if(charactersRoot != null) {
					fireflyObj.transform.SetParent(charactersRoot.transform);
				}
			}
		}
	}

	void OnDestroy()
	{
		// Handlers exist only if the panel was created, so there is nothing to remove otherwise.
		if (fireflyPanel == null) return;
		fireflyPanel.GetComponent<FireflyPanelController>().OnSendFirefly -= SendFirefly;
		fireflyPanel.GetComponent<FireflyPanelController>().OnCancel -= OnCancel;
	}


	void CreateFireflyPanel()
	{
		fireflyProcess = true;
		// The panel is built once and reused, so its handlers are subscribed only once.
		if (fireflyPanel == null)
		{
			fireflyPanel = (GameObject)Instantiate(Resources.Load("UI/FireflyPanel/FireflyPanel"));
			fireflyPanel.GetComponent<Canvas>().worldCamera = Camera.main;
			fireflyPanel.GetComponent<FireflyPanelController>().OnSendFirefly += SendFirefly;
			fireflyPanel.GetComponent<FireflyPanelController>().OnCancel += OnCancel;
			fireflyPanel.GetComponent<FireflyPanelController>().SetMyButton(this);
		}

		fireflyPanel.transform.SetAsLastSibling();
		fireflyPanel.SetActive(true);
		fireflyPanel.GetComponent<FireflyPanelController>().Show();
	}

	void OnCancel()
	{
		fireflyProcess = false;
	}

	void SendFirefly()
	{
		if (OnPressFireflyButton != null) {
			OnPressFireflyButton();
		}
	}

	public void SetEndOfFly()
	{
		fireflyProcess = false;
		if (OnEndFly != null) {
			OnEndFly();
		}
	}
}
