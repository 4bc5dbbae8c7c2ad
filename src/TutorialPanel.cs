using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial turn counter; the button only raises turn and updates the label.
/// </summary>
public class TutorialPanel : MonoBehaviour {

    public Button nextTurnButton;
    public Text turnText;

    public int turn;
	// Use this for initialization
	void Start () {

        nextTurnButton.onClick.AddListener(delegate {NewTurn();});
        turnText.text = "Turn : " + turn;

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void NewTurn()
    {
        turn++;
        turnText.text = "Turn : " + turn;
    }
}
