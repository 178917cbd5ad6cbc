/*
 * Requests a banner through the GoogleMobileAds object's script on start and keeps itself across
 * scene loads.
 */
using UnityEngine;

public class AdmobBanner : MonoBehaviour {

	void Start () {
		if (GameObject.Find("GoogleMobileAds") != null)
		{
			GameObject.Find("GoogleMobileAds").GetComponent<GoogleMobileAdsDemoScript>().RequestBanner();
		}
	}

 	void Awake ()
 	{
 	 DontDestroyOnLoad (gameObject);
 	 }
 	}
