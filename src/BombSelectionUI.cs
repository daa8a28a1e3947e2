/*
 * Drives the bomb selection panel. Show switches rendering to the bomb camera, opens the panel and
 * enables the shop, and Hide turns the bomb camera, panel and shop off again. While the panel is
 * shown, Update reads the shop's current selection every frame. It switches between the play and
 * price buttons by unlock state and fills in the name, store price and elapsed-seconds text.
 * Confirming a bomb returns to the start screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class BombSelectionUI : MonoBehaviour
{
    public Camera bombCamera;
    public EMOpenCloseMotion panel;
    public Text bombName;
    public Text bombPrice;
    public Text bombUnlockTime;
    public GameObject btnBombPrice;
    public GameObject btnBombPlay;
    public Shop bombSelection;
    public PostProcessFilter postProcess;
    /// <summary>
    /// Gates Update so the buttons and text are refreshed only while the panel is shown.
    /// </summary>
    bool onDisplay = false;
    public Camera mainCamera;

    public void Awake()
    {
        Hide();
    }

    public void Start()
    {

    }
    // Update is called once per frame
    public void Update()
    {
        if (!onDisplay)
            return;
        ShopItem selected = bombSelection.GetSelected();
        if (selected != null)
        {
            if (selected.Unlocked)
            {
                btnBombPlay.SetActive(true);
                btnBombPrice.SetActive(false);
            }
            else
            {
                btnBombPlay.SetActive(false);
                btnBombPrice.SetActive(true);
                // Locked items show the store price that IAP reports for their product ID.
                bombPrice.text = IAP.Instance.GetPriceForProduct(selected.ProductID);
            }
            bombName.text = selected.ProductID;
            // Whole seconds since the purchase time, truncated by the int cast, so 90.7 seconds
            // shows as 90.
            int seconds = (int)(System.DateTime.Now -selected.timePurchased).TotalSeconds;
            bombUnlockTime.text = seconds.ToString();
        }
        else
        {
            bombName.text = string.Empty; 
            bombPrice.text = string.Empty; 

        }
    }

    public void SelectBombToPlay()
    {
        ShopItem selected = bombSelection.GetSelected();
        MenuFlow.Instance.ShowStartScreen(); 
    }

    public void Show()
    {
        bombCamera.enabled = true;
        bombCamera.gameObject.SetActive(true);
        panel.Open();
        bombSelection.enabled = true;
        onDisplay = true;
        postProcess.SetCameras(bombCamera, null);
        mainCamera.enabled = false;
    }

    public void Hide()
    {
        bombCamera.enabled = false;
        bombCamera.gameObject.SetActive(false);
        panel.Close();
        bombSelection.enabled = false;
        onDisplay = false;
    }
}
