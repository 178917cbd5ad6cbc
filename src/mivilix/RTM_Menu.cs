/*
 * Holds a lobby menu's panels, buttons, texts and two profile slots behind a singleton reached
 * through instance. The only behaviour wired up in code is the cancel button, which hides the
 * prompt panel.
 */
using UnityEngine;
using UnityEngine.UI;
namespace mivilix
{
	public class RTM_Menu : MonoBehaviour {

        public static RTM_Menu instance;
        public GameObject LobbyPanel,ButtonMenu;
		public GameObject PromptPanel;
		public Text PromptText,PromptTime;
        public Button LoginBt,TryAgainBt,CancelBt,BackBt,readyBt;

        [Header("Connected Content")]
        public GameObject localPanel;
        public GameObject clientPanel;
        public Image ProfilePicture0,ProfilePicture1;
        public Text ProfileName0, ProfileName1;
        public Text CurrentCar0, CurrentCar1;
        public Text UserLevel0, UserLevel1;
        public Image readyLbl0, readyLbl1;

        public Text loading;

        public RaceState state;
        // Use this for initialization

        void Awake()
        {
            instance = this;
        }

        void Start () {
	
			// Registers Cancel in code, so the cancel button needs no listener set in the
			// inspector.
			CancelBt.onClick.AddListener(Cancel);
           

		}
		
		// Update is called once per frame
		void LateUpdate () {


		}
		
        public void Cancel(){
		
			PromptPanel.SetActive(false);
		}

        public void ready()
        {
			
        }

		

        public void OpenRTMpanel()
        {

        }
	}
}
