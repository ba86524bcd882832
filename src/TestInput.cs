using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TestInput : MonoBehaviour {

    EventSystem _eventSystem;

    public Text inputName;

	// Use this for initialization
	void Awake ()
    {
        _eventSystem = FindObjectOfType<EventSystem>();
	}

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Shows the P2 horizontal axis as both an axis and a button, to check the virtual input
        // mapping.
        inputName.text = "Axis: " + Input.GetAxis(GameUI.P2HorizontalVirtualAxisName) + "\n" + "Button:" + Input.GetButton(GameUI.P2HorizontalVirtualAxisName);
    }
}
