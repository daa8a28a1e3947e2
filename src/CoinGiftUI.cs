/*
 * Runs the free coin gift as a state machine stepped from Update. Show picks a random box, opens
 * the buttons and starts a drum roll in the Idle state. In Idle, a touch on the box's Top or
 * Bottom collider calls OpenGift, which starts the zoom timer while ZoomCamOut eases the camera
 * out. When the timer notifies, OpenLid fires the box animation and particles. OpeningLid waits
 * for that animation to end, and then End banks a weighted random coin amount once before the
 * state settles in Complete.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CoinGiftUI : MonoBehaviour {
    /// <summary>
    /// Each entry is one prize tier. Its odds value is compared with a roll from 0 to 999, so after
    /// sorting it acts as a cumulative threshold out of 1000.
    /// </summary>
    [System.Serializable]
    public struct CoinOdds
    {
        public int coinValue;
        public float odds;
    }
    public EMOpenCloseMotion btnBack;
    public EMOpenCloseMotion btnGift;
    public EMOpenCloseMotion btnContinue;
    public List<GiftBoxMeta> giftboxes;

    private Vector3 startLidPosition;
    private Vector3 startContainerPosition;
    private Quaternion startLidRotation;
    private Quaternion startContainerRotation;
    public ThreeDeeUIScreen threeDeeScreen;

    public GameObject txtCoinsWon;

    public GameObject background;
    public float giftMaxXScale = 1;
    public float giftMinXScale = 0.7f;
    public float giftMaxYScale = 1;
    public float giftMinYScale = 0.7f;
    public float giftMaxZScale = 1;
    public float giftMinZScale = 0.7f;
    public Camera cam;
    Vector3 camStart;
    public Vector3 camZoomOutPosition;
    bool zoomedOut = false;
    enum GiftBoxState { Idle, OpeningLid, ZoomCamOut, ExplodingCoins, End, Complete }
    GiftBoxState giftBoxState;
    Timer zoomOut;
    public float zoomOutTime;
    GiftBoxMeta giftBoxMeta;
    public List<CoinOdds> coinOdds;
    bool uiEnabled = false;
    public AudioSource drumRoll;
    public AudioSource taDa;
    // Use this for initialization
    void Start () {
        zoomOut = new Timer(zoomOutTime, false);
        zoomOut.Notified += ZoomOutComplete;
        btnContinue.Close();
        txtCoinsWon.SetActive(false);
    }
 
    static int compareListByName(CoinOdds a, CoinOdds b)
    {
        return a.odds.CompareTo(b.odds);
    }

    int GetRandomCoinValue()
    {
        // Sorting by ascending odds makes the first tier whose threshold reaches the roll the
        // winner. For tiers 500→10, 900→50 and 999→200, a roll of 620 skips 500 and returns 50, or
        // 100 when fasterEarner is set.
        coinOdds.Sort(compareListByName);
        int randomValue = Random.Range(0, 1000);
        foreach(CoinOdds odd in coinOdds)
        {
            if(randomValue <= odd.odds)
            {
                if (GameAnalytics.GetInstance().fasterEarner)
                {
                    return odd.coinValue * 2;
                }
                else
                {
                    return odd.coinValue;
                }
            }
        }
        // Reached only when the roll is above every threshold or the list is empty.
        return 1;
    }

    void CheckBoxTouch()
    {
        for (int i = 0; i < Input.touches.Length; i++)
        {
            Touch touch = Input.touches[i];
            if (touch.phase == TouchPhase.Began)
            {
                Ray ray = cam.ScreenPointToRay(touch.position);
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo))
                {
                    // Only hits on colliders named Bottom or Top open the gift, and the first such
                    // touch in the frame is the one that counts.
                    if (hitInfo.collider.gameObject.name == "Bottom" || hitInfo.collider.gameObject.name == "Top")
                    {
                        OpenGift();
                        return;
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update () {
        if (!uiEnabled)
            return;
        switch (giftBoxState )
        {
            case GiftBoxState.OpeningLid:
            OpeningLid();
            break;
            case GiftBoxState.ExplodingCoins:
            ExplodeCoins();
            break;
            case GiftBoxState.End:
            ShowCoinsWon();
            break;
            case GiftBoxState.ZoomCamOut:
            ZoomCamOutUpdate();
            break;
            case GiftBoxState.Idle:
            CheckBoxTouch();
            break;
        }
    }
    void ZoomOutComplete(TimerNotification notification)
    {
        // Applies the camera position once more with the finished timer before the lid opens.
        ZoomCamOutUpdate();
        OpenLid();
    }
    void ZoomCamOutUpdate()
    {
        Vector3 newPosition = EaseOutQuint(camStart, camZoomOutPosition, zoomOut.GetCompletion());
        cam.transform.localPosition = newPosition;
    }
    

    void ShowCoinsWon()
    {
        txtCoinsWon.SetActive(true);
        btnContinue.Open();
        int coinsWon = GetRandomCoinValue();
        txtCoinsWon.GetComponent<Text>().text = coinsWon.ToString();
        Bank.GetInstance().DepositCoins(coinsWon);
        GameAnalytics.GetInstance().hasSpun = true;
        GameAnalytics.GetInstance().lastFreeSpin = System.DateTime.Now;
        DataManager.GetInstance().Save();
        // Moving to Complete stops Update from calling this again, so coins are deposited and
        // saved only once per opening.
        giftBoxState = GiftBoxState.Complete;
    }

    void ExplodeCoins()
    {
        giftBoxState = GiftBoxState.End;
    }

    void OpeningLid()
    {
        // Waits until layer 0 is in the GiftBoxActivate state with normalizedTime of at least 1,
        // meaning one full play has finished.
        if (giftBoxMeta.boxAnimation.GetCurrentAnimatorStateInfo(0).IsName("GiftBoxActivate"))
        {
            if(giftBoxMeta.boxAnimation.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 )
            {
                giftBoxState = GiftBoxState.ExplodingCoins;
            }
        }
    }

    public void Hide()
    {
        drumRoll.Stop();
        taDa.Stop();
        if (zoomedOut)
        {
            // camStart is captured in OpenGift, so the camera is restored only after a zoom has
            // begun.
            cam.transform.localPosition = camStart;
        }
        if(giftBoxMeta)
            giftBoxMeta.Hide();
        if (giftBoxMeta != null)
        {
            giftBoxMeta.Reset();
        }
        threeDeeScreen.HideAll();
        btnBack.Close();
        btnGift.Close();
        btnContinue.Close();
        txtCoinsWon.SetActive(false);
        background.SetActive(false);
        uiEnabled = false;
    }
    /// <summary>
    /// Quintic ease-out. A value of 0 gives start and 1 gives end, while 0.5 gives 1 - 0.5^5 =
    /// 0.96875 of the way, so the motion is fast early and slow at the end.
    /// </summary>
    public static Vector3 EaseOutQuint(Vector3 start, Vector3 end, float value)
    {
        value--;
        end -= start;
        return end * (value * value * value * value * value + 1) + start;
    }

    public void OpenGift()
    {
        btnBack.Close();
        btnGift.Close();
        GameAnalytics.GetInstance().freeSpinCount++;
        camStart = cam.transform.localPosition;
        zoomOut.Start(false);
        giftBoxState = GiftBoxState.ZoomCamOut;
        zoomedOut = true;
        DataManager.GetInstance().Save();
    }

    void OpenLid()
    {
        drumRoll.Stop();
        taDa.Play();
        giftBoxMeta.boxAnimation.SetTrigger("OpenGiftBox");
        giftBoxState = GiftBoxState.OpeningLid;
        // Loop and playOnAwake are switched on only around Play and the one-second Simulate, which
        // fast-forwards the particles into their burst. They are then switched off again so the
        // system does not repeat.
        var em = giftBoxMeta.particles.emission;
        em.enabled = true;
        giftBoxMeta.particles.loop = true;
        giftBoxMeta.particles.playOnAwake = true;
        giftBoxMeta.particles.Play();
        giftBoxMeta.particles.Simulate(1, true, false);
        giftBoxMeta.particles.loop = false;
        giftBoxMeta.particles.playOnAwake = false;


    }

    public GiftBoxMeta GetRandomBox()
    {
        // The integer form of Random.Range excludes the upper bound, so each index from 0 to Count
        // - 1 is equally likely.
        return giftboxes[Random.Range(0, giftboxes.Count)];
    }

    public void Show()
    {
        giftBoxMeta =  GetRandomBox();
        giftBoxMeta.Show();
        
        giftBoxState = GiftBoxState.Idle;
        btnBack.Open();
        btnGift.Open();
        threeDeeScreen.ShowGiftBox();
        background.SetActive(true);
        uiEnabled = true;
        drumRoll.Play();
    }
}
