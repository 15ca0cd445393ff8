/*
 * Polls input every frame and turns it into flags and callbacks. Keyboard keys, the CnControls
 * Fire1 button and Horizontal axis, and single-touch or mouse swipes each feed boolean flags,
 * readable through the properties for the current frame only. The same inputs also fire
 * UnityAction callbacks. Every flag is cleared at the start of each Update, and swipe tracking
 * keeps its start point across frames until a gesture completes or the touch ends. The instance
 * property finds the scene's InputManager, or else creates a persistent one. Several sources can
 * fire the same callback in one frame.
 */
using UnityEngine.Events;
using UnityEngine;
using CnControls;

public class InputManager : MonoBehaviour
{

    private bool shoot, moveLeft, moveRight,
        swipeUp,
        swipeDown,
        swipeLeft,
        swipeRight,
        reload,
        tap;

    private Vector2 startTouch, deltaSwipe;


    private static InputManager _instance;
    /// <summary>
    /// Empty defaults let Invoke run when nothing has subscribed.
    /// </summary>
    [HideInInspector] public UnityAction swipeAction = () => { };
    [HideInInspector] public UnityAction swipeLeftAction = () => { };
    [HideInInspector] public UnityAction swipeRightAction = () => { };
    [HideInInspector] public UnityAction MoveAction = () => { };
    [HideInInspector] public UnityAction fireAction = () => { };
    [HideInInspector] public UnityAction reloadAction = () => { };


    public bool Shoot { get { return shoot; } }
    public bool MoveLeft { get { return moveLeft; } }
    public bool MoveRight { get { return moveRight; } }
    public bool Reload { get { return reload; } }
    public bool SwipeUp { get { return swipeUp; } }
    public bool SwipeDown { get { return swipeDown; } }
    public bool SwipeLeft { get { return swipeLeft; } }
    public bool SwipeRight { get { return swipeRight; } }
    public bool Tap { get { return tap; } }


    public static InputManager instance
    {
        get
        {
            if (_instance == null)
            {
                // A new object is created only when none exists in the scene, and it is kept
                // across scene loads.
                _instance = FindObjectOfType<InputManager>();
                if (_instance == null)
                {
                    GameObject obj = new GameObject("InputManager");
                    _instance = obj.AddComponent<InputManager>();
                    DontDestroyOnLoad(obj);
                }
            }
            return _instance;
        }
    }

    private void Start()
    {

    }

    private void Update()
    {
        // =========   buttons =======================

        shoot = moveLeft = moveRight = swipeUp = swipeDown = reload = tap = swipeLeft = swipeRight = false;

        // Held keys set flags and fire callbacks every frame they are down. R uses GetKeyDown, so
        // reload fires once per press.
        if (Input.GetKey(KeyCode.X))
        {
            shoot = true;
        }

        if (Input.GetKey(KeyCode.A))
        {
            moveLeft = true;
            swipeLeftAction.Invoke();
        }

        if (Input.GetKey(KeyCode.D))
        {
            moveRight = true;
            swipeRightAction.Invoke();
        }

        if (Input.GetKey(KeyCode.Q))
        {
            swipeUp = true;
            swipeAction.Invoke();
        }

        // Q and E both invoke the same swipeAction; listeners tell them apart through SwipeUp and
        // SwipeDown.
        if (Input.GetKey(KeyCode.E))
        {
            swipeDown = true;
            swipeAction.Invoke();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            reload = true;
            reloadAction.Invoke();
        }

        if (CnInputManager.GetButton("Fire1"))
        {
            shoot = true;
            fireAction.Invoke();
        }

        // MoveAction carries no direction, so listeners read MoveLeft or MoveRight.
        if (CnInputManager.GetAxis("Horizontal") > 0) // right
        {
            moveRight = true;
            MoveAction.Invoke();
        }

        if (CnInputManager.GetAxis("Horizontal") < 0) // left
        {
            moveLeft = true;
            MoveAction.Invoke();
        }

        // =========  swipes ========================
        if (Input.touches.Length > 0)
        {
            // A new touch counts as a tap and records the start point from Input.mousePosition.
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                tap = true;
                startTouch = Input.mousePosition;
            }
            else if (Input.touches[0].phase == TouchPhase.Ended ||
                Input.touches[0].phase == TouchPhase.Canceled)
            {
                // An ended or cancelled touch drops the gesture.
                startTouch = deltaSwipe = Vector2.zero;
            }
        }
        else if (Input.GetMouseButtonDown(0))
            startTouch = Input.mousePosition;

        // The delta is worked out fresh each frame from the stored start point.
        deltaSwipe = Vector2.zero;

        // A zero start means no gesture is in progress, so a press exactly at the screen origin is
        // ignored.
        if (startTouch != Vector2.zero)
        {
            if (Input.touches.Length > 0)
            {
                deltaSwipe = Input.touches[0].position - startTouch;
            }
            else if (Input.GetMouseButton(0))
            {
                deltaSwipe = (Vector2)Input.mousePosition - startTouch;
            }
        }

        // Movement over 20 pixels counts as a swipe along its larger axis. A delta of (-30, 10)
        // has magnitude about 31.6 and a larger |x|, so it is a left swipe.
        if(deltaSwipe.magnitude > 20)
        {
            float x = deltaSwipe.x;
            float y = deltaSwipe.y;

            if(Mathf.Abs(x) > Mathf.Abs(y))
            {
                if (x < 0)
                {
                    swipeLeft = true;
                    swipeLeftAction.Invoke();
                }
                else
                {
                    swipeRight = true;
                    swipeRightAction.Invoke();
                }
            }
            else
            {
                if (y > 0)
                {
                    swipeUp = true;
                    swipeAction.Invoke();
                    // An upward swipe also triggers reload.
                    reloadAction.Invoke();
                }
                else
                {
                    swipeDown = true;
                    swipeAction.Invoke();
                }
            }
            
            // Clearing the start ends the gesture, so one drag gives one swipe; another needs a
            // new touch or mouse press.
            startTouch = deltaSwipe = Vector2.zero;
        }
    }

    public void init()
    {
        
    }
}
