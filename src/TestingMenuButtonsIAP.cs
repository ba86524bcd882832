/*
 * Debug buttons flip the starter and basketball pack flags on GameManager's PlayerData, one toggle
 * per click. Update copies both flags into the button labels every frame, so the text follows
 * changes made from anywhere.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestingMenuButtonsIAP : MonoBehaviour
{
	public Button StarterPack;
	public Button BasketballPack;
	// Use this for initialization
	void Start ()
	{
		StarterPack.onClick.AddListener (()=> {
			GameManager.Instance.PlayerData.starterPackBought = !GameManager.Instance.PlayerData.starterPackBought;
		});
		BasketballPack.onClick.AddListener (()=> {
			GameManager.Instance.PlayerData.basketballPackBought = !GameManager.Instance.PlayerData.basketballPackBought;
		});
	}
	
	// Update is called once per frame
	void Update ()
	{
		StarterPack.GetComponentInChildren<Text>().text = "Starter Pack Bought: " + GameManager.Instance.PlayerData.starterPackBought.ToString(); 
		BasketballPack.GetComponentInChildren<Text>().text = "Basketball Pack Bought: " + GameManager.Instance.PlayerData.basketballPackBought.ToString(); 
	}
}
