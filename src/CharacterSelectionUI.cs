/*
 * Runs the character selection screen around a Shop selector and a dedicated camera. Show and Hide
 * swap the cameras, open or close the panel and enable the selector. Update runs only while the
 * screen is shown; each frame it reads the selection, plays a ticker when the selection changes,
 * picks the play, price or locked button, names and colours the character, sets a caption and
 * tints the camera backdrop. Choosing a character saves it, hands it to Main and loads its
 * environment.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class CharacterSelectionUI : MonoBehaviour
{
    public Camera mainCamera;
    public Camera characterCamera;
    public EMOpenCloseMotion panel;
    public Text characterName;
    public Text characterPrice;
    public GameObject btnCharacterPrice;
    public GameObject btnCharacterPlay;
    public GameObject btnCharacterLocked;
    public Shop characterSelector;
    public PostProcessFilter postProcess;
    public Text specialText;
    public Color nameUnavailableTextColour;
    public Color nameAvailableTextColour;
    public MeshRenderer camRenderer;
    public AudioSource tickerAudio;
    Material camBackgroundMaterial;
    /// <summary>
    /// Holds the selection from the previous shown frame. It starts null, so the first frame never
    /// plays the ticker.
    /// </summary>
    private ShopItem previousSelected = null;
    bool onDisplay = false;
    /// <summary>
    /// One dictionary is reused for every selection event, and its character entry is overwritten
    /// each time.
    /// </summary>
    Dictionary<string, object> analytics = new Dictionary<string, object>();
    public void Awake()
    {
        // Hiding in Awake keeps the screen closed and its camera off until Show is called.
        Hide();
    }

    public void Start()
    {
        // Reading material gives this renderer its own material instance, so the tint set in
        // Update changes only this backdrop.
        camBackgroundMaterial = camRenderer.material;
        characterSelector.Init();
    }
    // Update is called once per frame
    public void Update()
    {
        if (!onDisplay)
            return;
        ShopItem selected = characterSelector.GetSelected();
        // The ticker sounds only when the selection differs from a previous non-null one, and it
        // is not restarted while it is still playing.
        if (previousSelected != selected && previousSelected != null)
        {
            if (!tickerAudio.isPlaying)
            {
                tickerAudio.Play();
            }
        }
        previousSelected = selected;
        if (selected != null)
        {
            if (selected.Unlocked )
            { 
                
                btnCharacterPlay.SetActive(true);
                btnCharacterPrice.SetActive(false);
                btnCharacterLocked.SetActive(false);
                characterName.color = nameAvailableTextColour;
            }
            else
            {
                btnCharacterPlay.SetActive(false);
                // The numeric cost is written first and is replaced by the store price only when
                // IAP is ready; otherwise the locked button is shown instead of the price button.
                characterPrice.text = selected.Cost.ToString();
                characterName.color = nameUnavailableTextColour;
                if (IAP.Instance.Ready)
                {
                    characterPrice.text = IAP.Instance.GetPriceForProduct(selected.ProductID);
                    btnCharacterPrice.SetActive(true);
                    btnCharacterLocked.SetActive(false);
                }
                else
                {
                    btnCharacterPrice.SetActive(false);
                    btnCharacterLocked.SetActive(true);
                }
            }
            characterName.text = selected.displayName;
            // Captions are chosen by exact product ID. Three IDs share the purchase-only text, and
            // any other item clears the caption.
            if (selected.ProductID == "com.nortalio.blastblitz.Piggybank")
            {
                specialText.text = Language.Get("EARN_COINS_FASTER") + "\n +1000 COINS";
            }
            else if (selected.ProductID == "com.nortalio.blastblitz.MonkeyMagic")
            {
                specialText.text = Language.Get("PURCHASABLE_ONLY");
            }
            else if (selected.ProductID == "com.nortalio.blastblitz.Gator")
            {
                specialText.text = Language.Get("PURCHASABLE_ONLY");
            }
            else if (selected.ProductID == "com.nortalio.blastblitz.Crash")
            {
                specialText.text = Language.Get("PURCHASABLE_ONLY");
            }
            else
            {
                specialText.text = string.Empty;
            }
            camBackgroundMaterial.SetColor("_Color", selected.backgroundColor);
        }
        else
        {
            characterName.text = string.Empty; 
            characterPrice.text = string.Empty; 
          
        }
    }

    public void SelectCharacterToPlay()
    {
        ShopItem selected = characterSelector.GetSelected();
        // The chosen ID is stored and saved before Main receives the character and the environment
        // load begins.
        GameAnalytics.GetInstance().selectedCharacter = selected.ProductID;
        DataManager.GetInstance().Save();
        Main.Instance.SetSelectedCharacter(selected);
        LoadScreen.Instance.Load(selected.environment);
        Main.Instance.Load(); 
        // Reports the display name rather than the product ID.
        analytics["character"] = selected.displayName;
        Analytics.CustomEvent("selectedCharacter", analytics);
    }

    public void BuyCharacter()
    {
        ShopItem selected = characterSelector.GetSelected();
        characterSelector.BuyItem(selected);
    }

    public void Show()
    {
        characterCamera.enabled = true;
        characterCamera.gameObject.SetActive(true);
        panel.Open();
        characterSelector.enabled = true;
        onDisplay = true;
        postProcess.SetCameras(characterCamera, null);
        mainCamera.enabled = false;
    }

    public void Hide()
    {
        characterCamera.enabled = false;
        characterCamera.gameObject.SetActive(false);
        panel.Close();
        characterSelector.enabled = false;
        onDisplay = false;
    }
}
