using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Remembers what the player has done and runs the first-run tutorial: the move hint until the
/// player moves, the stop hint until the player stops, then the kick tip for its own time.
/// </summary>
public class PlayerInputHistory : MonoBehaviour
{
    public static PlayerInputHistory Instance;

    public bool hasStopped;
    public bool hasMoved;

    public MoveAnimationTutorial moveTutorial;
    public StopAnimationTutorial stopTutorial;
    public KickTipTutorial kickTipTutorial;
    public Text tutorialText;

    private enum TutorialStep { Move, Stop, KickTip, Done }

    private TutorialStep step = TutorialStep.Move;
    private bool inited = false;
    private bool playing = false;
    private bool kickTipFinished = false;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (step == TutorialStep.Done || GameAnalytics.GetInstance().shownTutorial)
        {
            return;
        }
        // The hint is hidden whenever the game is not being played, and shown again on return.
        if (MenuFlow.Instance == null || MenuFlow.Instance.GetCurrentScreen() != MenuFlow.Screen.InGame)
        {
            if (playing)
            {
                GetCurrentTutorial().Stop();
                SetText("");
                playing = false;
            }
            return;
        }
        if (!inited)
        {
            moveTutorial.Init();
            stopTutorial.Init();
            kickTipTutorial.Init();
            kickTipTutorial.showTipTimer.Notified += KickTipFinished;
            inited = true;
            hasMoved = false;
        }
        if (!playing)
        {
            PlayCurrent();
        }

        switch (step)
        {
            case TutorialStep.Move:
                if (hasMoved)
                {
                    // A stop made while still learning to move does not count for the next hint.
                    hasStopped = false;
                    NextStep(TutorialStep.Stop);
                }
                break;
            case TutorialStep.Stop:
                if (hasStopped)
                {
                    kickTipFinished = false;
                    NextStep(TutorialStep.KickTip);
                }
                break;
            case TutorialStep.KickTip:
                if (kickTipFinished)
                {
                    NextStep(TutorialStep.Done);
                    GameAnalytics.GetInstance().shownTutorial = true;
                    DataManager.GetInstance().Save();
                }
                break;
        }
    }

    private ITutorial GetCurrentTutorial()
    {
        switch (step)
        {
            case TutorialStep.Move:
                return moveTutorial;
            case TutorialStep.Stop:
                return stopTutorial;
            default:
                return kickTipTutorial;
        }
    }

    private void PlayCurrent()
    {
        ITutorial tutorial = GetCurrentTutorial();
        tutorial.Play();
        SetText(tutorial.GetText());
        playing = true;
    }

    private void NextStep(TutorialStep next)
    {
        GetCurrentTutorial().Stop();
        SetText("");
        playing = false;
        step = next;
        if (step != TutorialStep.Done)
        {
            PlayCurrent();
        }
    }

    private void KickTipFinished(TimerNotification notification)
    {
        kickTipFinished = true;
    }

    private void SetText(string text)
    {
        if (tutorialText != null)
        {
            tutorialText.text = text;
        }
    }
}
