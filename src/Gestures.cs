/*
 * Reads keyboard or touch input while the in-game screen is shown and reduces it to a single
 * Pressed value, which it hands to ControlLogic every frame. With the keyboard scheme, W, A, S and
 * D give directions, Space gives a hold, and releasing a direction key gives one frame of TAP.
 * With touch, a new touch reads as a hold and fast movement against the finger's recent positions
 * reads as a swipe direction. Lifting a finger without a swipe reads as a tap, and having no
 * touches reads as NONE. Per-finger position histories live in currentTouches between frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gestures : MonoBehaviour 
{
    private enum GestureState
    {
        TOUCHING = 0,
        MOVING = 1,
        NOT_TOUCHING = 2
    }

    public enum Pressed
    {
        LEFT = 0,
        RIGHT = 1,
        DOWN = 2,
        UP = 3,
        NONE = 4,
        TAP = 5,
        DOUBLE_TAP = 6,
        HOLDING = 7
    }

    private const float CM_TO_INCH = 0.393701f;
    private const float DEFAULT_DPI = 160f;

    public ControlLogic controlLogic;

    private float fingerStartTime = 0.0f;
    private Vector2 fingerStartPos = Vector2.zero;

    private bool isSwipe = false;
    private float swipeThresholdInPixels = 50f;
    public float swipeThresholdInCM = 0.5f;

    private Pressed pressed = Pressed.NONE;
    private bool beganPhaseInGame;
	
    private GestureState currentGestureState = GestureState.TOUCHING;
	private Dictionary<int, LinkedList<Vector2>> currentTouches = new Dictionary<int, LinkedList<Vector2>>();

    private int lastGestureID = -1;
    private int historyLength = 20;

    private float pressOnlyTimer = 0;
    private float pressOnlyTimeThreshold = 0.15f;

    private int tapCount = 0;

	private bool firstPressInGame = false;

	public static Gestures Instance = null;

    private bool keyboardMovePress = false;

	public void Start()
	{
		Gestures.Instance = this;

		float dpi = DEFAULT_DPI;
		if (Screen.dpi > 0f)
		{
			dpi = Screen.dpi;
		}
        // Converts the centimetre threshold to pixels; with the defaults, 0.5 cm × 0.393701 × 160
        // dpi ≈ 31.5 px. Screens that report a dpi of 0 fall back to 160.
        swipeThresholdInPixels = swipeThresholdInCM * CM_TO_INCH * dpi;

	}

    void OnDisable()
    {
        beganPhaseInGame = false;
    }

	public void ClearAll()
	{
		isSwipe = false;
		tapCount = 0;
		firstPressInGame = false;

		currentTouches.Clear();

		pressed = Pressed.NONE;
		controlLogic.SetGesture(Pressed.NONE);
	}

	void Update()
	{
		// Outside the game screen no gesture is sent, so ControlLogic keeps whatever it last
		// received.
		if (MenuFlow.Instance.GetCurrentScreen() != MenuFlow.Screen.InGame)
        {
            firstPressInGame = false;

			return;
        }

        if (Main.Instance.controlScheme == Main.ControlScheme.KEYBOARD)
        {
            if (Input.GetKey(KeyCode.W))
            {
                pressed = Pressed.UP;
                keyboardMovePress = true;
            }
            else if (Input.GetKey(KeyCode.S))
            {
                pressed = Pressed.DOWN;
                keyboardMovePress = true;
            }
            else if (Input.GetKey(KeyCode.A))
            {
                pressed = Pressed.LEFT;
                keyboardMovePress = true;
            }
            else if (Input.GetKey(KeyCode.D))
            {
                pressed = Pressed.RIGHT;
                keyboardMovePress = true;
            }
            else if (Input.GetKey(KeyCode.Space))
            {
                pressed = Pressed.HOLDING;
            }
            else
            {
                // Releasing a movement key yields TAP for exactly one frame, which ControlLogic
                // turns into a stop; the next frame without keys gives NONE.
                if (keyboardMovePress)
                {
                    pressed = Pressed.TAP;
                    keyboardMovePress = false;
                }
                else
                {
                    pressed = Pressed.NONE;
                }
                currentGestureState = GestureState.NOT_TOUCHING;
            }

			controlLogic.SetGesture (pressed);
			return;
        }

		if (Input.touchCount > 0)
		{
			// Every touch writes the same pressed value, so with several fingers down the last
			// touch processed in the frame decides.
			foreach (Touch touch in Input.touches) 
			{
				switch (touch.phase) 
				{
				case TouchPhase.Began:
					LinkedList<Vector2> history = new LinkedList<Vector2>();
					history.AddLast(touch.position);
					currentTouches[touch.fingerId] = history;
					currentGestureState = GestureState.TOUCHING;
					isSwipe = true;
					firstPressInGame = true;
					fingerStartTime = Time.time;
					pressed = Pressed.HOLDING;

					break;
				case TouchPhase.Moved:
					LinkedList<Vector2> firstLinkedList;

					pressOnlyTimer = 0;

					if (currentTouches.TryGetValue(touch.fingerId, out firstLinkedList))
					{
						// Keeps at most historyLength (20) positions per finger by dropping the
						// oldest.
						if (firstLinkedList.Count == historyLength)
						{
							firstLinkedList.RemoveFirst();
						}
						firstLinkedList.AddLast(touch.position);

						Vector2 currentPosition = touch.position;
						LinkedListNode<Vector2> current;
						current = firstLinkedList.Last.Previous;
						while (current != null)
						{
							Vector2 previousPosition = current.Value;
							// The distance to each earlier point is scaled by deltaTime × 60, so
							// at 60 fps it roughly equals the pixel distance, while at 30 fps a 20
							// px gap scores 40. The loop walks from newest to oldest and every
							// point over the threshold overwrites pressed, so the oldest
							// qualifying point sets the direction.
							float swipeVelocity = (currentPosition - previousPosition).magnitude * Time.deltaTime * 60;
							if (isSwipe && swipeVelocity > this.swipeThresholdInPixels)
							{
								currentGestureState = GestureState.MOVING;
								lastGestureID = touch.fingerId;

								//could swipe in multiple directions
								Vector2 swipeDiff = currentPosition - previousPosition;
								Vector2 swipeDirection = Vector2.zero;
								// The larger axis wins; equal magnitudes choose vertical.
								if (Mathf.Abs(swipeDiff.x) > Mathf.Abs(swipeDiff.y))
								{
									swipeDirection = Vector2.right * Mathf.Sign(swipeDiff.x);
								}
								else
								{
									swipeDirection = Vector2.up * Mathf.Sign(swipeDiff.y);
								}

								if (swipeDirection.x != 0)
								{
									if (swipeDirection.x > 0)
									{
										pressed = Pressed.RIGHT;
									}
									else
									{
										pressed = Pressed.LEFT;
									}
								}

								if (swipeDirection.y != 0)
								{
									if (swipeDirection.y > 0)
									{
										pressed = Pressed.UP;
									}
									else
									{
										pressed = Pressed.DOWN;
									}
								}
							}

							current = current.Previous;
						}
					}
							
					break;
				case TouchPhase.Canceled:

					// A cancelled touch disables swipe detection until a new touch begins.
					isSwipe = false;

					break;
				case TouchPhase.Ended:

					// A lift counts as a tap only if no swipe was seen and a touch has begun since
					// entering the game or since the last ClearAll.
					if (currentGestureState != GestureState.MOVING && firstPressInGame)
					{
						pressed = Pressed.TAP;
					}

					currentGestureState = GestureState.NOT_TOUCHING;
					pressOnlyTimer = 0;

					if (touch.fingerId == lastGestureID)
					{
						lastGestureID = -1;
					}

					LinkedList<Vector2> linkedList;
					if (currentTouches.TryGetValue(touch.fingerId, out linkedList))
					{
						linkedList.Clear();
						currentTouches.Remove(touch.fingerId);
					}

					break;
				}
			}
		}
		else
		{
			currentGestureState = GestureState.NOT_TOUCHING;
			pressed = Pressed.NONE;
            pressOnlyTimer = 0;
		}
		
		controlLogic.SetGesture(pressed);
			
	}
}
