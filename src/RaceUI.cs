using UnityEngine;

public class RaceUI : MonoBehaviour {

	// Use this for initialization
    public static RaceUI instance;
    /// <summary>
    /// Sets the static instance early so other scripts can find this component from Start.
    /// </summary>
    void Awake()
    {
        instance = this;
    }
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
