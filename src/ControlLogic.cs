/*
 * Turns the latest gesture into a player command each frame: Gestures calls SetGesture, and Update
 * picks a ControlLogicState from it and calls the matching PlayerControl method. A hold on a
 * bomb-free tile fills the BombDropUI and, once BombDropHoldingTime is reached, drops one bomb.
 */
using UnityEngine;

public class ControlLogic : MonoBehaviour 
{
    public Moveable playerMoveable;
    public PlayerControl playerControl;
    
    public enum ControlLogicState
    {
        MOVE_LEFT = 0,
        MOVE_RIGHT = 1,
        MOVE_UP = 2,
        MOVE_DOWN = 3,
        DROP_BOMB = 4,
        STOP = 5
    }


    private Gestures.Pressed currentGesture;
    private ControlLogicState controlLogicState = ControlLogicState.STOP;
    private bool moveEnabled = true;
    private bool bombDropEnabled = false;

	private const float SHOW_BOMB_UI_THRESHOLD = 0.3f;
	private float accumulatedHoldingTime = 0.0f;
	private bool armBomb = false;
	private float bombDropHoldingTime = 0.45f;

	public float AccumulatedHoldingTime { get { return accumulatedHoldingTime; } }
	public float BombDropHoldingTime { get { return bombDropHoldingTime; } }

	public static ControlLogic Instance = null;



	void Awake()
	{
		Instance = this;
	}

    void Start()
    {
        controlLogicState = ControlLogicState.STOP;
        currentGesture = Gestures.Pressed.NONE;   
    }

    public ControlLogicState GetControlLogicState()
    {
        return controlLogicState;
    }

    public void SetGesture(Gestures.Pressed gesture)
    {
        currentGesture = gesture;
    }

    void Update()
    {
        if (!moveEnabled)
        {
            controlLogicState = ControlLogicState.STOP;
        }

		// Any gesture other than a hold hides the bomb UI and clears the timer, so hold time never
		// carries over between separate presses.
		if (currentGesture != Gestures.Pressed.HOLDING) 
		{
			BombDropUI.Instance.Hide ();
            BombDropUI.Instance.UpdateFill(0f);
			accumulatedHoldingTime = 0;
		}
		// Example with defaults: after 0.35 s of holding, the 0.3 s threshold is passed, the
		// player stops and the fill is 0.35/0.45 ≈ 0.78; at 0.45 s a drop is queued and the timer
		// restarts. A hold on a tile that already has a bomb matches no branch here, so the timer
		// and state stay unchanged.
		if (currentGesture == Gestures.Pressed.HOLDING && !playerMoveable.GetCurrentMainTile().HasBomb())
        {
			accumulatedHoldingTime += Time.deltaTime;

			if (accumulatedHoldingTime > SHOW_BOMB_UI_THRESHOLD) 
			{
                controlLogicState = ControlLogicState.STOP;
				BombDropUI.Instance.Show ();
			}

            BombDropUI.Instance.UpdateFill(accumulatedHoldingTime / bombDropHoldingTime);

			if (accumulatedHoldingTime >= bombDropHoldingTime)
			{
				controlLogicState = ControlLogicState.DROP_BOMB;

                bombDropEnabled = false;

				accumulatedHoldingTime = 0;
			}
        }
		else if (playerMoveable.MovementState == Movement.Stopped && currentGesture == Gestures.Pressed.NONE)
        {
            // This stops the player only once the mover has halted with no input. While it still
            // moves with no input, the previous move state is kept, so a single swipe keeps the
            // player going.
            controlLogicState = ControlLogicState.STOP;
			armBomb = true;
        }
		else if (currentGesture == Gestures.Pressed.UP && moveEnabled)
        {
			armBomb = false;
			controlLogicState = ControlLogicState.MOVE_UP;
        }
		else if (currentGesture == Gestures.Pressed.DOWN && moveEnabled)
        {
			armBomb = false;
            controlLogicState = ControlLogicState.MOVE_DOWN;
        }
        else if (currentGesture == Gestures.Pressed.LEFT && moveEnabled)
        {
			armBomb = false;
            controlLogicState = ControlLogicState.MOVE_LEFT;
        }
        else if (currentGesture == Gestures.Pressed.RIGHT && moveEnabled)
        {
			armBomb = false;
            controlLogicState = ControlLogicState.MOVE_RIGHT;
        }
        else if (currentGesture == Gestures.Pressed.TAP && moveEnabled)
		{
			armBomb = false;
			controlLogicState = ControlLogicState.STOP;
            PlayerInputHistory.Instance.hasStopped = true;
		}

        // Releasing all input re-enables movement and bomb drops for the next gesture.
        if (currentGesture == Gestures.Pressed.NONE)
        {
            moveEnabled = true;
            bombDropEnabled = true;
        }

        // The state is applied every frame, so a move method is called again on each frame while
        // its state lasts; a drop fires once and then falls back to STOP.
        switch (controlLogicState)
        {
                case ControlLogicState.DROP_BOMB:
                    playerControl.DropBomb();
                    controlLogicState = ControlLogicState.STOP;
                    break;
                case ControlLogicState.MOVE_DOWN:
                    playerControl.MoveDown();
                    break;
                case ControlLogicState.MOVE_LEFT:
                    playerControl.MoveLeft();
                    break;
                case ControlLogicState.MOVE_RIGHT:
                    playerControl.MoveRight();
                    break;
                case ControlLogicState.MOVE_UP:
                    playerControl.MoveUp();
                    break;
                case ControlLogicState.STOP:
                    playerControl.Stop();
                    break;
        }
    }
}
