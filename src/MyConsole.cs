/*
 * Collects log messages through Application.RegisterLogCallback and, while show is on, draws them
 * as text in a scroll view over the top half of the screen.
 */
using UnityEngine;

public class MyConsole : MonoBehaviour
{
	public static MyConsole _MC;
	public bool show;
	private string output;
	private string lastStack;

	private string stack;
	public GUISkin consoleskin;
	private Vector2 scroll;
	private int repeatStack;

	#region Singleton Pattern Code

	void Awake()
	{
		_MC = this;
	}
	#endregion	

	void Update()
	{
		Application.RegisterLogCallback(HandleLog);
	}

	void OnGUI()
	{
		GUI.skin = consoleskin;
		// A very low depth draws the console above other OnGUI content.
		GUI.depth = -10000;

		if (show) 
		{
			ShowConsole();
		}
	}

	public void ShowHideConsole()
	{
		if (show == true)
			show = false;
		else
			show = true;
	}

	void ShowConsole()
	{
		GUI.skin = consoleskin;
			
		GUILayout.BeginArea(new Rect(0, 5, Screen.width, Screen.height / 2));
		scroll = GUILayout.BeginScrollView(scroll);
		GUILayout.Label(output);
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}

	void OnEnable() 
	{
		Application.RegisterLogCallback(HandleLog);
	}


	void HandleLog(string logString, string stackTrace, LogType type) 
	{
		// Warnings and asserts are dropped before anything is recorded.
		if(type == LogType.Warning || type==LogType.Assert)
			return;
		output = output + type + ": " + logString + "\n";

		// A repeated stack trace keeps one copy plus a counter: the same trace three times builds
		// "T", then "T#=>1", then "T#=>2".
		if (stackTrace == lastStack) 
		{
			repeatStack++; 

			int lastRepeatIndex = stack.LastIndexOf("#=>");

			if(lastRepeatIndex>0)
				stack = stack.Substring(0, lastRepeatIndex);

			stack = stack + "#=>" + repeatStack; 
		} 
		else 
		{
			repeatStack = 0; 
			lastStack = stackTrace;
			stack += stackTrace;
		}

		// A huge y pushes the scroll view to its end, so the newest line is visible.
		scroll.y = 1e10f;
	}
}
