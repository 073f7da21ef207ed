/*
 * Drives the coin shop screen: it makes sure a store object exists, then routes button names to a
 * scene change or to StoreScript purchases. Coin buttons hide one panel and show another, and
 * ShowContinut reverses the swap.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
public class InitializationStoreScript : MonoBehaviour {
	
	public static InitializationStoreScript instance;

	//the gameObjects activated or deactivated when bought a store item
	public GameObject toBeDeactivatedOnBuy, toBeActivatedOnBuy;

	//the values for each store item
	private static Dictionary<string,int> itemValues;


	void Awake(){
		// Set on every Awake, so the most recently loaded screen becomes the instance.
		instance = this;
	}
	
	void Start () {
		// Loads the store prefab from Resources only when no StoreScript instance exists yet.
		if(StoreScript.instance==null)
			Instantiate(Resources.Load<GameObject>("StoreGameObject"));

	}

	//PURPOSE: used to show all the continut
	public void ShowContinut()
	{
		toBeDeactivatedOnBuy.SetActive(true);
		toBeActivatedOnBuy.SetActive(false);

	}
	//PURPOSE: to handle the store buttons
	//PARAMETERS:
	//button = the name of the button
	public void HandleButton(string button){
		// Any name starting with "COINS" swaps the panels, even one the switch below does not
		// match.
		if(button.StartsWith("COINS"))
		{
			toBeDeactivatedOnBuy.SetActive(false);
			toBeActivatedOnBuy.SetActive(true);
		}
		switch(button){
		case "BACK":
			SoundsScript.instance.PlaySound(SoundType.Click);
			SceneManager.LoadScene("MenuScene");
			break;
		case "COINS_1000":
			// Product identifiers are passed as display-style strings such as "1000 Coins".
			StoreScript.instance.BuyItem("1000 Coins");
			break;
		case "COINS_5000":
			StoreScript.instance.BuyItem("5000 Coins");
			break;
		case "COINS_15000":
			StoreScript.instance.BuyItem("15000 Coins");
			break;
		case "COINS_50000":
			StoreScript.instance.BuyItem("50000 Coins");
			break;
		case "COINS_75000":
			StoreScript.instance.BuyItem("75000 Coins");
			break;
		case "COINS_100000":
			StoreScript.instance.BuyItem("100000 Coins");
			break;
		default:
			break;
			
		}
	}
	
	
	
}
