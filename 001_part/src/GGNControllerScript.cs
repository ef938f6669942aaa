/*
 * Opens the publisher's store search page in the system browser from a button handler. OnExitGGN
 * only logs when control comes back through a string message.
 */
using UnityEngine;

public class GGNControllerScript : MonoBehaviour
{
    void OnExitGGN(string message)
    {
        Debug.Log("GGN returned control"); 
        //this can be used to do specific things on GGN exit
    }
    
    public static void StartGGN(string gamecode)
	{
	}
	
	// Button click handler: Get Zenmetor Now
	public void OpenGGN()
	{
		Debug.Log("Starting GGN");
		Application.OpenURL("https://market.android.com/search?q=pub:%22Zenmetor%20Mobile%22");
	}
}
