/*
 * Shows the button look that matches the task state set through TaskState and hides the others.
 */
using UnityEngine;

public class TaskActionButton : MonoBehaviour {

	public enum State
	{
		Finish,
		Disable,
		Jump,
		Submit
	}
	State state;
	public State TaskState
	{
		get
		{
			return state;
		}
		set
		{
			state = value;
			UpdateUI();
		}
	}
	public GameObject[] buttonStates;
	
	// Use this for initialization
	void Start () {
	
	}
	
	
	void UpdateUI()
	{
		int tempState = 0;
		for(int i=0; i < buttonStates.Length; i++)
		{
			// Enum order gives the index: Finish 0, Disable 1, Jump 2, Submit 3. A state beyond
			// the array's length leaves every look hidden.
			tempState = (int) state;
			if(i == tempState)
				buttonStates[i].SetActive(true);
			else
				buttonStates[i].SetActive(false);
		}
	
	}
}
