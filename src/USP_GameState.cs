using UnityEngine;

/// <summary>
/// Has no fields or logic; attaching it changes nothing.
/// </summary>
public class USP_GameState : MonoBehaviour {

    public USP_GameState()
    {

	}

	// Use this for initialization
	void Start () {




	}
	
	// Update is called once per frame
	void Update () {
	
	}


}
