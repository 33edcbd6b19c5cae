/*
 * Shows and hides an in-level overlay and can leave for the "LevelsMap" scene. ShowOverlay makes
 * every child CanvasRenderer transparent and then fades them in. HideOverlay runs the parent pause
 * UI's hide animation, then restores the level buttons, deactivates the overlay and shows the
 * level UI before calling Level.Instance.PauseLevel. ToMainMenu adds the loading overlay and loads
 * the scene asynchronously.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using U = Utility;

public class overlayLevel : MonoBehaviour {
	void OnEnable() {
		GetComponentInParent<PauseUIAnimation>();
	}

	void OnDisable() {
	}

	public void ShowOverlay() {
        gameObject.SetActive(true);
        CanvasRenderer[] list = GetComponentsInChildren<CanvasRenderer>();

        for (int i = 0; i < list.Length; i++) {
            list[i].SetAlpha(0f);
        }

        StartCoroutine(ShowAnim(list));
	}

	public void HideOverlay() {
		GetComponentInParent<PauseUIAnimation>().HidePauseUI(() => {
            LevelUIAnimation levelUIAnimation = GetComponentInParent<LevelUIAnimation>();
            UI_Level ui = GetComponentInParent<UI_Level>();
            ui.UI_Buttons.SetActive(true);
            gameObject.SetActive(false);
            levelUIAnimation.ShowLevelUI( ( ) => {
                Level.Instance.PauseLevel(); } );
        });
	}

    IEnumerator ShowAnim(CanvasRenderer[] list) {
        // Adds 0.05 alpha per frame, so the fade takes about 20 frames. Only the first renderer is
        // checked, which holds for all of them because they all start at 0 and rise together.
        do {
            for (int i = 0; i < list.Length; i++) {
                list[i].SetAlpha(list[i].GetAlpha() + 0.05f);
            }
            yield return Time.deltaTime;
        } while (list[0].GetAlpha() < 1f);
    }

    IEnumerator HideAnim(CanvasRenderer[] list) {
        do {
            for (int i = 0; i < list.Length; i++) {
                list[i].SetAlpha(list[i].GetAlpha() - 0.05f);
            }
            yield return Time.deltaTime;
        } while (list[0].GetAlpha() > 0f);

        gameObject.SetActive(false);

        GetComponentInParent<LevelUIAnimation>().ShowLevelUI(() =>
        { Level.Instance.PauseLevel(); });
    }

    public void ToMainMenu() {
        UI_OverlayLoading.Add();
        StartCoroutine(LoadingAsyncCourotine());
    }

    IEnumerator LoadingAsyncCourotine() {
        AsyncOperation next_scene = SceneManager.LoadSceneAsync("LevelsMap");
        // The scene loads in the background but does not switch in until activation is allowed
        // after 0.5 seconds.
        next_scene.allowSceneActivation = false;

        yield return new WaitForSeconds(0.5f);

        next_scene.allowSceneActivation = true;

        yield return null;
	}
}
