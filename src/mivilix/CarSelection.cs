/*
 * Runs a vehicle showroom that shows one car from menuVehicles at a time at the Spawner. The
 * player can browse with arrow buttons, buy locked cars with cash or coins, and choose the current
 * car. vehicleIndex is the shared cursor. Awake restores it from the saved CurrentCar, and Start
 * wires the button listeners, syncs unlock flags with PlayerPrefs and spawns the first car. Each
 * frame, Update refreshes labels, rotates the shown car and eases the stat bars. A purchase takes
 * two steps: a buy button fills the prompt and records the currency in buyWith, then Accept
 * deducts the price and saves the unlock.
 */
using UnityEngine;
using UnityEngine.UI;



namespace mivilix{
public class CarSelection : MonoBehaviour {

	public string currentCar;

	[System.Serializable]
	public class MenuVehicle{
		[Header("Details")]
		public string name;
		public string resourceName;
		public int CashPrice;
		public int CoinsPrice;
		public bool unlocked;

		[Header("Specs")]
		[Range(0,1)]public float speed;
		[Range(0,1)]public float acceleration;
		[Range(0,1)]public float handling;
		[Range(0,1)]public float braking;

	}
	[Header("Vehicle settings")]
	public MenuVehicle[] menuVehicles;

	[Header("Extra Settings")]
	public bool autoRotateVehicles = true;
	public bool rotateVehicleByDrag = true;
	public float rotateSpeed = 5;

	[Header("Panels")]
	public GameObject promptPanel;
	public GameObject inAppPanel;

	[Header("Vehicle Select UI")]
	public Text vehicleName;
	public Button selectButton;
	public Button raceButton;

	public Button buyByCash;
	public Button buyByCoins;

	public Button Accept;
	public Button Cancel;

	public Button customizeButton;
	public Image speed;
	public Image accel;
	public Image handling;
	public Image braking;

	[Header("Misc UI")]
	public Text LabelText;
	public Text SelectText;
	public Text cashPrice;
	public Text coinsPrice;
	public Text promptText;
	public Text promptTitle;
	public Image lockedIcon;
	public Button nextButton;
	public Button prevButton;

	private int vehicleIndex;
	private int prevVehicleIndex;
	private AsyncOperation async;

	public GameObject ActiveCar;
	public GameObject Spawner;
	private bool raycastTarget;
	/// <summary>
	/// Sign of the auto-rotation, +1 or -1, chosen when a drag that began on the car ends.
	/// </summary>
	private float rotateDir = 1;
	private int aiDiffIndex = 1;
	/// <summary>
	/// Copy of autoRotateVehicles taken at Start. autoRotateVehicles itself is switched off during
	/// a drag, and this copy decides whether to turn it back on.
	/// </summary>
	private bool _autoRotate;
	/// <summary>
	/// The saved index must fall inside menuVehicles, since every later lookup indexes the array
	/// with it. Without a saved key, vehicleIndex stays 0.
	/// </summary>
	void Awake(){
		if (PlayerPrefs.HasKey("CurrentCar")){
			vehicleIndex = PlayerPrefs.GetInt("CurrentCar");
		}
	}

	void Start(){

		// Find only sees active objects, so an active object named Car_11 must exist in the scene
		// when Start runs.
		GameObject.Find("Car_11").SetActive(false);
		Accept.onClick.AddListener (() => AccOnClick());
		buyByCash.onClick.AddListener (() => _buyCash());
		buyByCoins.onClick.AddListener (() => _buyCoins());
		nextButton.onClick.AddListener (() => NextArrow());
		prevButton.onClick.AddListener (() => PrevArrow());
		selectButton.onClick.AddListener(() => ChooseVehicle());
		// Unlock flags are synced before the first car is spawned, so the first UpdateUI call
		// already shows the correct locked or owned state.
		CheckStatus ();
		CycleVehicles();
		_autoRotate = autoRotateVehicles;

	}
	/// <summary>
	/// Currency chosen by the last buy button, either Cash or Coins, which AccOnClick reads to
	/// decide which balance to charge.
	/// </summary>
	private string buyWith;

	void Update () {
		UpdateUI();
		RotateVehicle();
		LerpStats();
	}

	/// <summary>
	/// Spawns the entry at vehicleIndex from Resources/PlayerCars and destroys every other entry's
	/// clone by its "(Clone)" name, so only one showroom car is left. The spawned car's tracker and
	/// controller are disabled so it stays a static display.
	/// </summary>
	void CycleVehicles (){
		for(int i = 0 ; i < menuVehicles.Length ; i++){
			if(vehicleIndex == i){
				ActiveCar = Instantiate(Resources.Load("PlayerCars/"+menuVehicles[i].resourceName), Spawner.transform.position ,Spawner.transform.rotation) as GameObject;
				ActiveCar.GetComponent<CarTracker>().enabled = false;
				ActiveCar.GetComponent<RCC_CarControllerV3>().enabled = false;
				UpdateUI();
			}
			else{
				Destroy(GameObject.Find(menuVehicles[i].resourceName + "(Clone)"));
			}
		}

		// Compares against the saved CurrentCar rather than ownership, so the race button appears
		// only for the chosen car. GetInt returns 0 for a missing key, so index 0 counts as
		// current on a fresh save.
		if (vehicleIndex == PlayerPrefs.GetInt("CurrentCar")) {
			PlayerPrefs.SetString("CarSelected", menuVehicles[vehicleIndex].resourceName);
			currentCar = PlayerPrefs.GetString ("CarSelected");
			raceButton.gameObject.SetActive (true);
			LabelText.text = "CURRENT";
		
		} else {
			raceButton.gameObject.SetActive (false);
			SelectText.text = "SELECT";
			LabelText.text = "OWNED";

		}
		// Runs last so that a locked car reads BUY whichever branch ran above.
		if (!menuVehicles [vehicleIndex].unlocked) {
			LabelText.text = "BUY";
		}

	}



	/// <summary>
	/// Each frame closes a fraction deltaTime*3 of the gap to the target. At 60 fps that fraction
	/// is 0.05, so a bar going from 0 to 0.8 reaches 0.04 after one frame and eases in rather than
	/// jumping.
	/// </summary>
	void LerpStats (){
		
		speed.fillAmount = Mathf.Lerp(speed.fillAmount , menuVehicles[vehicleIndex].speed ,Time.deltaTime * 3);
		accel.fillAmount = Mathf.Lerp(accel.fillAmount , menuVehicles[vehicleIndex].acceleration ,Time.deltaTime * 3);
		handling.fillAmount = Mathf.Lerp(handling.fillAmount , menuVehicles[vehicleIndex].handling ,Time.deltaTime * 3);
		braking.fillAmount = Mathf.Lerp(braking.fillAmount , menuVehicles[vehicleIndex].braking ,Time.deltaTime * 3);
		Debug.Log ("LerpsEnd");
	}

	/// <summary>
	/// Inspector unlocks are first saved as &lt;name&gt;Unlocked = 1, then every flag is reloaded
	/// from PlayerPrefs. Saved purchases therefore survive restarts, and an inspector-unlocked car
	/// stays unlocked. Keys use name rather than resourceName, so names must differ.
	/// </summary>
	void CheckStatus (){
		for (int i = 0; i < menuVehicles.Length; i++) {
			if (menuVehicles [i].unlocked) {
				PlayerPrefs.SetInt (menuVehicles [i].name + "Unlocked", 1);
			}
			if (PlayerPrefs.GetInt (menuVehicles [i].name + "Unlocked") == 1) {
				menuVehicles [i].unlocked = true;

			} else {
				menuVehicles [i].unlocked = false;

			}


		}

	}
	
	/// <summary>
	/// Wraps around: with 5 cars, pressing next on index 4 returns to index 0.
	/// </summary>
	public void NextArrow(){
		if (vehicleIndex < menuVehicles.Length-1) {
			prevVehicleIndex = vehicleIndex;
			vehicleIndex++;
		}
		else {
			prevVehicleIndex = vehicleIndex;
			vehicleIndex = 0;
		}
		CycleVehicles ();
	}


	
	/// <summary>
	/// From index 0, it wraps to the last entry.
	/// </summary>
	public void PrevArrow(){
		if (vehicleIndex > 0) {
			prevVehicleIndex = vehicleIndex;
			vehicleIndex--;
		}
		else {
			prevVehicleIndex = vehicleIndex;
			vehicleIndex = menuVehicles.Length-1;
		}
		CycleVehicles ();
	}

	/// <summary>
	/// The saved totalCash is compared with the price only to choose the prompt; the deduction
	/// happens in AccOnClick. With too little cash, Accept and Cancel are hidden and only the
	/// message remains.
	/// </summary>
	void _buyCash (){
		promptPanel.SetActive (true);
		buyWith = "Cash";

		if(PlayerPrefs.GetInt("totalCash") >= menuVehicles[vehicleIndex].CashPrice ){
			promptTitle.text = ("BUY CAR ");
			promptText.text = ("Are You Sure to buy this Car, using Your Cash for : " + menuVehicles[vehicleIndex].CashPrice );
			Accept.gameObject.SetActive (true);
			Cancel.gameObject.SetActive (true);
			UpdateUI();

		}
		else{
			promptText.text = ("You do not have enough Cash, You want to Shop now?");
			Accept.gameObject.SetActive (false);
			Cancel.gameObject.SetActive (false);
		}
		
	}
	/// <summary>
	/// Mirrors _buyCash, using totalCoins and CoinsPrice.
	/// </summary>
	void _buyCoins(){
		promptPanel.SetActive (true);

		buyWith = "Coins";
		if(PlayerPrefs.GetInt("totalCoins") >= menuVehicles[vehicleIndex].CoinsPrice){
			promptTitle.text = ("BUY CAR ");

			promptText.text = ("Are You Sure to buy this Car, using Your Coins for : " + menuVehicles[vehicleIndex].CoinsPrice );
			Accept.gameObject.SetActive (true);
			Cancel.gameObject.SetActive (true);
			UpdateUI();
		}
		else{
			promptText.text = ("You do not have enough Coins, You want to Shop now?");
			Accept.gameObject.SetActive (false);
			Cancel.gameObject.SetActive (false);
		}
		
	}
	
	
	/// <summary>
	/// Relies on buyWith from the last buy button and subtracts the price directly; for example,
	/// 1000 coins and a price of 600 saves 400.
	/// </summary>
	void AccOnClick (){

		if (buyWith == "Coins") {
			PlayerPrefs.SetInt("totalCoins",PlayerPrefs.GetInt("totalCoins") - menuVehicles[vehicleIndex].CoinsPrice);

		} else if (buyWith == "Cash") {
			PlayerPrefs.SetInt("totalCash",PlayerPrefs.GetInt("totalCash") - menuVehicles[vehicleIndex].CashPrice);
		} else {
		}

	
		menuVehicles[vehicleIndex].unlocked =true;
		PlayerPrefs.SetInt(menuVehicles[vehicleIndex].name + "Unlocked", 1);

		promptPanel.SetActive (false);
		// Refreshes the menu's coin, cash and level labels so they show the new balance.
		GUIManager.instance.updateCoinsLabel();


	}






		
    /// <summary>
    /// Writes the same CurrentCar and CarSelected keys that CycleVehicles checks, so the car keeps
    /// its CURRENT state when the player browses back to it.
    /// </summary>
    public void ChooseVehicle()
    {
		PlayerPrefs.SetInt ("CurrentCar", vehicleIndex);
		vehicleIndex = PlayerPrefs.GetInt ("CurrentCar");

		PlayerPrefs.SetString("CarSelected", menuVehicles[vehicleIndex].resourceName);
		currentCar = PlayerPrefs.GetString ("CarSelected");
		raceButton.gameObject.SetActive (true);
		LabelText.text = "CURRENT";

	}
	public void Play(){

		// Stores the viewed car's resourceName under PlayerVehicle.
		PlayerPrefs.SetString("PlayerVehicle", menuVehicles[vehicleIndex].resourceName);
		UpdateUI ();

	}


	
	public void ClosePromptPanel(){
		
		if(promptPanel){
			promptPanel.SetActive (false);
		}

		UpdateUI();

	}
	
	/// <summary>
	/// A press that hits any collider of the shown car stops auto-rotation and enables touch
	/// dragging. A hit anywhere else restores auto-rotation if it was on at Start.
	/// </summary>
	void RotateVehicle (){
		if(autoRotateVehicles){
			ActiveCar.transform.Rotate (0f , rotateSpeed * Time.deltaTime * rotateDir ,0f);
		}
		
		if(rotateVehicleByDrag){
			if(Input.GetButtonDown("Fire1")){
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if(Physics.Raycast(ray , out hit)){
					Collider[] col = ActiveCar.GetComponentsInChildren<Collider>();
					foreach(Collider c in col){
						if(hit.collider == c){
							autoRotateVehicles = false;
							raycastTarget = true;
							break;
						}
						else{
							raycastTarget = false;
							if(_autoRotate) {
								autoRotateVehicles = true;
							}
						}
					}
				}
			}
			if(Input.GetButtonUp("Fire1")){
				// The release point sets the next spin direction: viewport x below 0.5 (the left
				// half) gives +1, and the right half gives -1.
				Vector3 v = Camera.main.ScreenToViewportPoint(new Vector3(Input.mousePosition.x , Input.mousePosition.y , 0f));
				if(raycastTarget){
					rotateDir = v.x < 0.5f ? 1 : -1;
				}
				if(_autoRotate) {
				   autoRotateVehicles = true;
			    }
				raycastTarget = false;
			}
			
			
			// Dragging only rotates the car while the press began on it. A horizontal touch move
			// of 10 pixels turns the car by -10 degrees about Y.
			if(!raycastTarget) return;
			
			if(Input.touchCount > 0){
				if(Input.GetTouch(0).phase == TouchPhase.Moved){
					Vector2 touchDelPos = Input.GetTouch(0).deltaPosition;
					ActiveCar.transform.Rotate(0f , -touchDelPos.x ,0f);
				}
			}
		}
		
		
	}

	
	/// <summary>
	/// Unassigned widgets are skipped. A locked car shows its prices with N0 grouping (15000
	/// becomes 15,000 in an English culture) along with the buy buttons. An owned car hides the
	/// prices and shows the select and customize buttons instead.
	/// </summary>
	void UpdateUI (){
		if(vehicleName){
			vehicleName.text = menuVehicles[vehicleIndex].name;
		}
		if(cashPrice){
			cashPrice.text = menuVehicles[vehicleIndex].unlocked ? string.Empty : menuVehicles[vehicleIndex].CashPrice.ToString("N0");
		}
		if(coinsPrice){
			coinsPrice.text = menuVehicles[vehicleIndex].unlocked ? string.Empty : menuVehicles[vehicleIndex].CoinsPrice.ToString("N0");
		}

		if(lockedIcon){
			lockedIcon.enabled = !menuVehicles[vehicleIndex].unlocked;
		}
		if(selectButton){
			selectButton.gameObject.SetActive(menuVehicles[vehicleIndex].unlocked);
		}
		if(buyByCash){
			buyByCash.gameObject.SetActive(!menuVehicles[vehicleIndex].unlocked);
		}
		if(buyByCoins){
			buyByCoins.gameObject.SetActive(!menuVehicles[vehicleIndex].unlocked);
		}
		if(customizeButton){
			customizeButton.gameObject.SetActive(menuVehicles[vehicleIndex].unlocked);
		}

	}
	


	
}

}
