/*
 * Runs the tutorial player: each frame it counts down a timer and reads the crouch key, switching
 * between crouching and standing by tweening the camera height, the CharacterController height and
 * the walk and run speeds. Standing up is refused while anything lies within 2 units above the
 * head. Trigger volumes the player walks into, matched by object name or by the pod reference,
 * hand control to TutorialManager or TutorialPuzzleManager. Most of those volumes are destroyed on
 * entry so they fire once. Crouch state is kept in DataManager.Ins.playerCrouch rather than on
 * this object.
 */
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using DG.Tweening;

public class PlayerBehaviorTut : MonoBehaviour
{
    public static PlayerBehaviorTut Ins;
    public SavedSettings savedSettings;
    float CountDown;
    /// <summary>
    /// Countdown length in seconds; Timer lowers timerValue toward zero each frame and ResetCounter
    /// puts it back to this value.
    /// </summary>
    float timerMax = 900f;
    float timerValue;
    public Transform playerHead;
    public Camera gameCam;
    public GameObject gameCamObj;
    CharacterController player;
    FirstPersonController playerFPC;
    /// <summary>
    /// True while the stand-up tween runs; Update ignores the crouch key until HeadBob clears it
    /// when the camera finishes rising.
    /// </summary>
    public bool crouchActive;
    public GameObject pod;

    void Start()
    {
        player = GetComponent<CharacterController>();
        playerFPC = GetComponent<FirstPersonController>();
        AudioListener.volume = DataManager.Ins.curVol;
        DataManager.Ins.monsterOut = false;
    }

    void Awake()
    {
        Ins = this; //Awake() will always load before Start()
        timerValue = timerMax;
    }

    void RayCheck()
    {
        // The ray starts at the head and points straight up, so a hit within 2 units keeps the
        // player crouched under a low ceiling.
        if (Physics.Raycast(playerHead.position, Vector3.up, 2f))
        {
            return;
        }
        else
        {
            Crouching(false);
        }
    }

    void Timer()
    {
        if (timerValue > 0)
        {
            // Decrements only while positive, so the value stops at or just below zero rather than
            // running on.
            timerValue -= Time.deltaTime;
        }
    }

    public void ResetCounter()
    {
        timerValue = timerMax;
    }

    public void CamLock()
    {
        // Toggles rather than sets, so two calls restore the controller; while it is disabled
        // Update also ignores crouch input.
        GetComponent<FirstPersonController>().enabled = !GetComponent<FirstPersonController>().enabled;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "Finished")
        {
            Destroy(other.gameObject);
            // The coroutine is started by name on TutorialManager, so it runs on that object and
            // survives this trigger's destruction.
            TutorialManager.Ins.StartCoroutine("EnterGame");
        }

        if (other.gameObject == pod)
        {
            TutorialManager.Ins.PodEnter();
        }
        if (other.gameObject.name == "CollarCheck")
        {
            TutorialManager.Ins.StartCoroutine("CollarReset");
            Destroy(other.gameObject);
        }
        if (other.gameObject.name == "RoomEntryCheck")
        {
            TutorialManager.Ins.PuzzleRoom();
            Destroy(other.gameObject); //Do last
        }
        if (other.gameObject.name == "OpenElev")
        {
            TutorialPuzzleManager.Ins.InteractRunner(5);
            TutorialManager.Ins.HallEnter();
            Destroy(other.gameObject);
        }
    }

    public void Crouching(bool status)
    {
        if (status == true)
        {
            DataManager.Ins.playerCrouch = true;
            playerFPC.m_WalkSpeed = 1;
            playerFPC.m_RunSpeed = 2;
            // HeadBob flips m_UseHeadBob here and again when the stand-up camera tween completes,
            // so the two flips cancel out over one crouch and stand.
            HeadBob();
            gameCamObj.transform.DOLocalMoveY(0.5f, 0.6f);
            DOTween.To(CrouchSize, 1.8f, 0.5f, 0.6f);
        }
        if (status == false)
        {
            DataManager.Ins.playerCrouch = false;
            playerFPC.m_WalkSpeed = 2.5f;
            playerFPC.m_RunSpeed = 4;
            crouchActive = true;
            gameCamObj.transform.DOLocalMoveY(1.064f, 0.7f).OnComplete(HeadBob);
            // Lifts the body 0.4 units over the same 0.6 s in which the capsule grows from 0.5 to
            // 1.8.
            player.transform.DOLocalMoveY((player.transform.position.y + 0.4f), 0.6f);
            DOTween.To(CrouchSize, 0.5f, 1.8f, 0.6f);
        }
    }

    void HeadBob()
    {
        crouchActive = false;
        GetComponent<FirstPersonController>().m_UseHeadBob = !GetComponent<FirstPersonController>().m_UseHeadBob;
    }

    void CrouchSize(float scale)
    {
        if (DataManager.Ins.playerCrouch)
        {
            player.height = scale;
        }
        else
        {
            player.height = scale;
        }
    }

    void Update()
    {
        Timer();

        // && binds tighter than ||, so either key works, each only while the controller is enabled
        // and no stand-up tween is running.
        if (Input.GetKeyDown(KeyCode.LeftControl) && GetComponent<FirstPersonController>().enabled == true && crouchActive == false || Input.GetKeyDown(KeyCode.Joystick1Button1) && GetComponent<FirstPersonController>().enabled == true && crouchActive == false)
        {
            if (DataManager.Ins.playerCrouch == false)
            {
                Crouching(true);
            }
            else if (DataManager.Ins.playerCrouch == true)
            {
                RayCheck();
            }

            // Marks the tutorial's crouch step as done the first time the key is accepted,
            // whichever way the toggle went.
            if (!TutorialManager.Ins.crouchTrigger)
            {
                TutorialManager.Ins.crouchTrigger = true;
            }
        }
    }
}
