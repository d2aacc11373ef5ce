/*
 * Drives the player in the final scene, with the same crouch code as the main level, a flashlight
 * toggle without power drain, and a centre-screen interaction ray. Each frame, Update runs
 * RayInteractCheck before the click test, so a left click acts on that frame's target through
 * Activate. Clicks count only while InGameUiHandler allows casting, with a 1.5-second lockout
 * between uses. Room triggers destroy themselves, so each end sequence starts once. EndLock
 * freezes the player by turning off movement, look and both controller components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.Characters.FirstPerson;
using UnityEngine.UI;

public class PlayerBehaviorEnd : MonoBehaviour
{
    public static PlayerBehaviorEnd Ins;

    //Player Info
    CharacterController player;
    FirstPersonController playerFPC;
    public Light flashLight;

    bool canTurnOnFlashlight;
    bool crouchActive;

    public GameObject gameCamObj;
    public Transform playerHead;


    bool interact;
    bool interactLockout;
    public GameObject crosshair;
    public Sprite activeCH;
    public Sprite inactiveCH;
    /// <summary>
    /// Only colliders on these layers within 3 units count as interactable.
    /// </summary>
    public LayerMask interactMask;
    public LayerMask uiMask;
    /// <summary>
    /// The last object the interaction ray hit. It is kept after a miss, but interact is cleared
    /// then, so Activate is not reached.
    /// </summary>
    public Transform objectTrans;

    /// <summary>
    /// Gates the pod collider in Activate; nothing in this class sets it.
    /// </summary>
    public bool canEnd;

    #region Mono
    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        GetComponent<FirstPersonController>().CanMove = true;
        GetComponent<FirstPersonController>().CanRotate = true;
        player = GetComponent<CharacterController>();
        playerFPC = GetComponent<FirstPersonController>();

        AudioListener.volume = DataManager.Ins.curVol;
    }

    void Awake()
    {
        Ins = this;
    }
    #endregion

    /// <summary>
    /// Restores only the saved on-state of the flashlight and the crouch; power is not checked
    /// here.
    /// </summary>
    public void loadData()
    {
        if (DataManager.Ins.FlashLightOn)
        {
            flashLight.GetComponent<Light>().enabled = true;
        }

        if (DataManager.Ins.playerCrouch)
        {
            Crouching(true);
        }
    }

    public void EndLock()
    {
        GetComponent<FirstPersonController>().CanMove = false;
        GetComponent<FirstPersonController>().CanRotate = false;
        GetComponent<CharacterController>().enabled = false;
        GetComponent<FirstPersonController>().enabled = false;
    }

    #region Interactions
    void RayInteractCheck()
    {
        Image ch = crosshair.GetComponent<Image>();
        RaycastHit hit;
        Ray ray;

        // Viewport point 0.5, 0.5 is the centre of the screen, where the crosshair sits.
        ray = Camera.main.ViewportPointToRay(new Vector3(0.5f,0.5f,0));
        if (Physics.Raycast(ray, out hit, 3, interactMask))
        {
            ch.sprite = activeCH;
            interact = true;

            objectTrans = hit.transform;
        }
        else
        {
            ch.sprite = inactiveCH;
            interact = false;
        }
    }

    /// <summary>
    /// Blocks further clicks for holdTime seconds.
    /// </summary>
    IEnumerator InteractHold(float holdTime)
    {
        interactLockout = true;
        yield return new WaitForSeconds(holdTime);
        interactLockout = false;
    }

    void mouseClick()
    {
        if (interact && !interactLockout)
        {
            StartCoroutine(InteractHold(1.5f));
            Activate();
        } 
    }

    /// <summary>
    /// The three tests are independent, so an object matching more than one runs each of them.
    /// TempCol is destroyed after use, so the pod sequence starts only once.
    /// </summary>
    void Activate()
    {
        if (objectTrans.tag ==  ("InteractSwitch"))
        {
            AudioManager.Ins.PlaySound(4, 0, 0);
            EndGamePuzzle.Ins.MoveWheel(objectTrans);
        }

        if (objectTrans.name == "TempCol" && canEnd)
        {
            Destroy(objectTrans.gameObject);
            EndGameSeq.Ins.podEnter = true;
            EndGameSeq.Ins.StartCoroutine("PodEnter");
        }

        if (objectTrans.name == "noDoor")
        {
            DataManager.Ins.StayDown = true;
            AudioManager.Ins.PlaySound(0, 18, 0);
        }
    }

    #endregion
    /// <summary>
    /// The same 2-unit headroom test as the main-level player uses.
    /// </summary>
    void RayCheck()
    {
        if (Physics.Raycast(playerHead.position, Vector3.up, 2))
        {
            return;
        }
        else
        {
            Crouching(false);
        }

    }

    #region Collisions
    /// <summary>
    /// Uses the same timings and sizes as the main-level crouch. HeadBob toggles, so crouch and
    /// stand calls must alternate.
    /// </summary>
    void Crouching(bool status)
    {
        if (status)
        {
            DataManager.Ins.playerCrouch = true;
            playerFPC.m_WalkSpeed = 1;
            playerFPC.m_RunSpeed = 2;
            HeadBob();
            gameCamObj.transform.DOLocalMoveY(0.5f, 0.6f);
            DOTween.To(x => CrouchSize(x), 1.8f, 0.5f, 0.6f);
        }
        else
        {
            DataManager.Ins.playerCrouch = false;
            playerFPC.m_WalkSpeed = 3;
            playerFPC.m_RunSpeed = 8;
            crouchActive = true;
            gameCamObj.transform.DOLocalMoveY(1.064f, 0.7f).OnComplete(HeadBob);
            transform.DOLocalMoveY(transform.position.y + 0.4f, 0.6f);
            DOTween.To(x => CrouchSize(x), 0.5f, 1.8f, 0.6f);

        }
    }

    void HeadBob()
    {
        crouchActive = false;
        gameObject.GetComponent<FirstPersonController>().m_UseHeadBob = !gameObject.GetComponent<FirstPersonController>().m_UseHeadBob;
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

    /// <summary>
    /// Each trigger destroys itself after firing, so its sequence cannot start twice.
    /// </summary>
    void OnTriggerEnter(Collider other)
	{
        if(other.name == "EndRoomEnter")
        {
            EndGamePuzzle.Ins.CloseDoor();
            EndGameSeq.Ins.DestroyRoom();
            Destroy(other.gameObject);
            EndGameSeq.Ins.sources[0].clip = EndGameSeq.Ins.clips[1];
            EndGameSeq.Ins.sources[0].Play();
            EndGameSeq.Ins.ExternalCC("Congratulations.", 1);
        }

        if (other.name == "RoomEntry")
        {
            EndGameSeq.Ins.StartCoroutine("EntrySequence");
            EndMonitors.Ins.TimeUpdate();
            Destroy(other.gameObject);
        }
	}
    #endregion

    #region Update Monobehaviour
    void Update()
	{
		// Responds to keyboard F only, and power is not drained or checked here.
		if (Input.GetKeyDown(KeyCode.F) && DataManager.Ins._hasFlashLight)
		{
            flashLight.GetComponent<Light>().enabled = !flashLight.GetComponent<Light>().enabled;
			AudioManager.Ins.PlaySound(0, 7, 0);
			DataManager.Ins.flashlightOn = !DataManager.Ins.flashlightOn;
		}



        //Crouching Checks
        if (Input.GetKeyDown(KeyCode.LeftControl) && GetComponent<FirstPersonController>().enabled && !crouchActive)
        {
            if (!DataManager.Ins.playerCrouch)
            {
                Crouching(true);
            }
            else if (DataManager.Ins.playerCrouch)
            {
                RayCheck();
            }

        }

        RayInteractCheck();

        // The click uses the interact flag that RayInteractCheck set earlier in this frame.
        if (Input.GetMouseButtonDown(0) && InGameUiHandler.Ins.canCast)
        {
            mouseClick();
        }
    }
    #endregion
}
