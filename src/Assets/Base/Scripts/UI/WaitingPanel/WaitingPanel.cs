/*
 * Lazily created, scene-persistent panel shown while a simulated video ad plays; while enabled it
 * listens for the simulator's end event and hides itself when that event fires, whatever the end
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitingPanel : MonoBehaviour
{
    private static WaitingPanel _instance;
    [SerializeField] private Image circle;
    private float timer = 0f;

    public static WaitingPanel instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("WaitingPanel/WaitingPanel"));
                DontDestroyOnLoad(go);
                _instance = go.GetComponent<WaitingPanel>();
            }

            return _instance;
        }
    }

    private void OnEnable()
    {
        // The subscription follows the enable state, so a hidden panel stops listening.
        VideoAdSimulator.Instance.OnVideoEnd += OnVideoEnd;
    }

    private void OnDisable()
    {
        VideoAdSimulator.Instance.OnVideoEnd -= OnVideoEnd;
    }

    private void OnVideoEnd(VideoAdSimulator.State state)
    {
        Turn(false);
    }

    public void Turn(bool turn)
    {
        gameObject.SetActive(turn);
    }
}
