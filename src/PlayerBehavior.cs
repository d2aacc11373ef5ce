/*
 * Drives the player in the main level. Each frame, Update runs a 900-second countdown that ends in
 * a scripted collar death, measures the monster's distance for the heartbeat and kill checks,
 * drains the flashlight, and rolls whether a hiding spot is discovered. Trigger callbacks switch
 * puzzle rooms, reverb zones and hiding state, and hand the monster's node set and goal to
 * MonsterChase. Lasting state lives on DataManager.Ins so that loadData can restore the flashlight
 * and crouch. Crouching must alternate between crouch and stand because HeadBob flips the head-bob
 * flag on each call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.Characters.FirstPerson;

public class PlayerBehavior : MonoBehaviour
{
	#region Audio Script
	/// <summary>
	/// Set in Awake to this instance; other scripts reach the player through it.
	/// </summary>
	public static PlayerBehavior Ins;
	public AudioSource[] soundPlayer;
	public bool inPuzzleRoom;

	public GameObject monster;
	
	public int clipNumber;
	public float dist;
	private bool isPlaying;
	
	private float CountDown;
	/// <summary>
	/// Countdown length in seconds, which ResetCounter restores.
	/// </summary>
	private float timerMax = 900;
	public float timerValue;
	public bool dying;
	private bool deathsound;
	#endregion

	#region Player Code
	//Player Terminal for Changing Room Instances
	public Transform Terminal;
	//Player Element Find
	public Transform playerHead;
	public Camera gameCam;
	public GameObject gameCamObj;

	//State Checks
	public bool inTerminal;

	//Flashlight Stuffs
	public GameObject flashLight;
	public bool flashLightOn;

	//Player
	CharacterController player;
	FirstPersonController playerFPC;
	public bool crouchActive;
	bool canStand;

	public bool canSeeMonster;
	public bool canTurnOnFlashlight;

	/// <summary>
	/// True while a switched-on flashlight is drawing the monster toward the player; lightEffect
	/// holds the seconds left.
	/// </summary>
	public bool lightRun;
	float lightEffect;
	float hidingWait;
	bool hideAttack;
	/// <summary>
	/// A roll from 0 to 99, made once per hiding check cycle; rangeChosen and countDownChosen gate
	/// the draw and the timer.
	/// </summary>
	int attackChance;
	bool firstFlash;

	public GameObject playCam;
	bool countDownChosen;
	bool rangeChosen;
	public bool willDie;
	bool cantCheck;
	float checkTime;
	bool canCrouchHide;

	public Transform[] monsterSpawns;
	public AudioClip[] stings;
	bool collarDeath;
	bool hideDie;
	/// <summary>
	/// True for four seconds after entering a hide spot, which keeps the discovery roll from
	/// starting at once.
	/// </summary>
	public bool justHid;

	#endregion

	#region Monobehavior Functions
	void Start()
	{
		GetComponent<FirstPersonController>().CanMove = true;
		GetComponent<FirstPersonController>().CanRotate = true;
		player = GetComponent<CharacterController>();
		playerFPC = GetComponent<FirstPersonController>();

		AudioListener.volume = DataManager.Ins.curVol;
	}

	/// <summary>
	/// Unity runs Awake before any Start, so Ins and the full timer are ready before other scripts'
	/// Start methods read them.
	/// </summary>
	void Awake()
	{
		Ins = this;
		timerValue = timerMax;
	}

	IEnumerator CollarDeathMovement()
	{
		yield return new WaitForSeconds(10.5f);
		GetComponent<FirstPersonController>().CanMove = false;
	}

	IEnumerator EnterHide()
	{
		justHid = true;
		yield return new WaitForSeconds(4f);
		justHid = false;
	}

	#endregion


	#region Player Functions
	/// <summary>
	/// Counts down by frame time and keeps source 1 stopped while more than 110 seconds remain. It
	/// starts source 1, unless it is already playing, on the second that rounds to 60. On the value
	/// that rounds to 0 it runs the death sequence once, guarded by DataManager.Ins.dying.
	/// </summary>
	void Timer()
	{
		if (timerValue > 0)
		{
			
			timerValue = timerValue - Time.deltaTime;
		}

		if (timerValue > 110)
		{
			playAudio(1, false);
		}
		
		if (timerValue < 110)
		{
			if (Mathf.Round(timerValue) == 60 && !soundPlayer[1].isPlaying)
			{
				playAudio(1, true);
			}
			if (Mathf.Round(timerValue) == 0 && !DataManager.Ins.dying)
			{
				DataManager.Ins.dying = true;
				playAudio(1, false);
				GetComponent<FirstPersonController>().CanRotate = false;
				playerFPC.m_WalkSpeed = 1;
				playerFPC.m_RunSpeed = 1;
				// Levels the camera over one second, then plays the CollarDeath animation;
				// CollarDeathMovement cuts movement 10.5 seconds later.
				playCam.transform.DOLocalRotate(new Vector3(0, 0, 0), 1).OnComplete(() =>
				{
					playCam.GetComponent<Animator>().applyRootMotion = false;
					playCam.GetComponent<Animator>().Play("CollarDeath");
					AudioManager.Ins.audioSources[10].bypassReverbZones = true;
					AudioManager.Ins.PlaySound(10, 12, 3);
					InGameUiHandler.Ins.Death(11.8f, 4);
					StartCoroutine("CollarDeathMovement");

				});
			}
		}
	}

	//Checks if there is room above the player's head to stand up
	void RayCheck()
	{
		// A hit within 2 units above the head means there is no room to stand, so the player stays
		// crouched.
		if (Physics.Raycast(playerHead.position, Vector3.up, 2))
		{
			return;
		}
		else
		{
			Crouching(false);
		}

	}

	//Monster Encounter Counter Resets
	public void ResetCounter()
	{
		timerValue = timerMax;
	}

	/// <summary>
	/// Ends control and plays one sting: the first when the monster is out of sight, the second
	/// when it is visible; deathsound blocks a second play.
	/// </summary>
	public void monsterDeath()
	{
		DataManager.Ins.dying = true;
		GetComponent<FirstPersonController>().enabled = false;
		if (!deathsound && !canSeeMonster)
		{
			soundPlayer[2].clip = stings[0];
			soundPlayer[2].Play();
			deathsound = true;
		}
		else if (!deathsound && canSeeMonster)
		{
			soundPlayer[2].clip = stings[1];
			soundPlayer[2].Play();
			deathsound = true;
		}
	}

	/// <summary>
	/// Key 1 plays the unseen sting once; key 2 flags dying and disables the controller; any other
	/// key does nothing.
	/// </summary>
	public void HideDeath(int key)
	{
		if (!deathsound && key == 1)
		{
			deathsound = true;
			soundPlayer[2].clip = stings[0];
			soundPlayer[2].Play();
		}
		if (key == 2)
		{
			DataManager.Ins.dying = true;
			GetComponent<FirstPersonController>().enabled = false;
		}
	}
	//Gauges Monster Distance
	void Distance()
	{
		// When no monster is set, dist keeps its last value.
		if(monster)
		dist = Vector3.Distance(monster.transform.position, gameObject.transform.position);
	}

	//Audio Source Player Script
	void playAudio(int sourceNumber, bool play)
	{
		if (play)
		{
			soundPlayer[sourceNumber].Play();
		}
		if (!play)
		{
			soundPlayer[sourceNumber].Stop();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Entry is ignored while already in a puzzle room. Each room's number goes to the door,
		// the interaction controller and the monster's node set.
		if (other.gameObject.name == "PuzzleRoom1" && !inPuzzleRoom)
		{
			DoorControllerPuzzle.Ins.ShutDoor(1);
			InteractController.Ins.roomNumber = 1;
			DoorControllerPuzzle.Ins.Epressed = false;
			inPuzzleRoom = true;
			MonsterChase.Ins.nodeset = 1;
            MonsterChase.Ins.PickNode(1);
		}

		if (other.gameObject.name == "PuzzleRoom2" && !inPuzzleRoom)
		{
			DoorControllerPuzzle.Ins.ShutDoor(2);
			InteractController.Ins.roomNumber = 2;
			DoorControllerPuzzle.Ins.Epressed = false;
			inPuzzleRoom = true;
			MonsterChase.Ins.nodeset = 2;
			MonsterChase.Ins.PickNode(2);
		}

		if (other.gameObject.name == "PuzzleRoom3" && !inPuzzleRoom)
		{
			DoorControllerPuzzle.Ins.ShutDoor(3);
			InteractController.Ins.roomNumber = 3;
			DoorControllerPuzzle.Ins.Epressed = false;
			inPuzzleRoom = true;
			MonsterChase.Ins.nodeset = 3;
			MonsterChase.Ins.PickNode(3);
		}

		if (other.gameObject.name == "PuzzleRoom4" && !inPuzzleRoom)
		{
			DoorControllerPuzzle.Ins.ShutDoor(4);
			InteractController.Ins.roomNumber = 4;
			DoorControllerPuzzle.Ins.Epressed = false;
			inPuzzleRoom = true;
			MonsterChase.Ins.nodeset = 4;
			MonsterChase.Ins.PickNode(4);
		}

		if (other.gameObject.name == "RZ_StoneCorridor")
		{
			AudioManager.Ins.ChangeReverbZone(1);
		}

		if (other.gameObject.name == "RZ_Hallway")
		{
			AudioManager.Ins.ChangeReverbZone(2);
		}

		// Hiding only counts while the monster is out. If MonsterChase reports the player in
		// sight, the hide is not registered, but justHid still runs for four seconds.
		if (other.gameObject.name == "HideTrigger" && DataManager.Ins.monsterOut)
		{
			StartCoroutine("EnterHide");
			if (!MonsterChase.Ins.PlayerSight)
			{
				DataManager.Ins.isHiding = true;
				MonsterChase.Ins.PlayerHiding();
				// Hiding cancels the flashlight lure and sends the monster back to its previous
				// node.
				if (lightRun)
				{
					lightRun = false;
					MonsterChase.Ins.goal = MonsterChase.Ins.oldNode;
				}
			}
		}

		if (other.gameObject.name == "OpenElevatorTrigger")
		{
			FinalDoors.Ins.OpenElevator();
		}

		if (other.gameObject.name == "ToFinalPuzzle")
		{
			FinalDoors.Ins.EndGameJump();
		}
	}

	void OnTriggerExit(Collider other)
	{
		// Exit matches the tag rather than the name, so leaving any puzzle room resets the room
		// and the node set to 0.
		if (other.gameObject.tag == "PuzzleRoom" && inPuzzleRoom)
		{
			InteractController.Ins.roomNumber = 0;
			inPuzzleRoom = false;
			MonsterChase.Ins.nodeset = 0;
			MonsterChase.Ins.PickNode(0);
		}

		if (other.gameObject.name == "RZ_StoneCorridor" || other.gameObject.name == "RZ_Hallway")
		{
			//reset to default
			AudioManager.Ins.SetToDefaultReverb();
		}

		if (other.gameObject.name == "HideTrigger" && DataManager.Ins.monsterOut)
		{
			DataManager.Ins.isHiding = false;
			MonsterChase.Ins.hideProximity = false;
		}
	}

	/// <summary>
	/// Crouching lowers the camera to 0.5 and shrinks the capsule from 1.8 to 0.5 over 0.6 seconds.
	/// Standing reverses both, lifts the body by 0.4, and sets crouchActive so crouch input is
	/// ignored until the camera tween completes and HeadBob clears it.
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

	/// <summary>
	/// Flips head bob rather than setting it, so crouching turns it off and a completed stand turns
	/// it back on.
	/// </summary>
	void HeadBob()
	{
		crouchActive = false;
		gameObject.GetComponent<FirstPersonController>().m_UseHeadBob = !gameObject.GetComponent<FirstPersonController>().m_UseHeadBob;
	}

	/// <summary>
	/// Called by the height tween with each interpolated value.
	/// </summary>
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
	#endregion
	/// <summary>
	/// Restores flashlight state from saved power. The light is on only if it was on and power
	/// remains. Its colour is normal above 60 and switches at 60 or below. At 0 or less it cannot
	/// be turned on.
	/// </summary>
	public void loadData()
	{
		if (DataManager.Ins.FlashLightOn && DataManager.Ins.flashlightPower > 0)
		{
			flashLight.GetComponent<Light>().enabled = true;
			DataManager.Ins.flashlightOn = true;
		}

		if(!DataManager.Ins.FlashLightOn || DataManager.Ins.flashlightPower <= 0)
		{
			flashLight.GetComponent<Light>().enabled = false;
			DataManager.Ins.flashlightOn = false;
		}

		if (DataManager.Ins.playerCrouch)
		{
			Crouching(true);
		}

		if(DataManager.Ins.flashlightPower > 0)
		{
			canTurnOnFlashlight = true;
			flashLight.GetComponent<Light>().color = new Color(0.7058f, 0.9269f, 1);
		}

		if(DataManager.Ins.flashlightPower <= 60)
		{
			flashLight.GetComponent<Light>().color = new Color(0.8396f, 0.0673f, 0.1289f);
		}

		if(DataManager.Ins.flashlightPower <= 0)
		{
			canTurnOnFlashlight = false;
		}
	}


	//Player Controls
	void Update()
	{
		Timer();
		Distance();
		//If else that makes the heartbeat sound play when monster is < 20 units away
		if(dist <= 20 && !isPlaying && monster.activeSelf)
		{
			//Start Audio Source 0, Simulates Player Heartbeat
			isPlaying = true;
			playAudio(0, true);
			DataManager.Ins.proximity += 1;	
		}
		if(dist > 25 && isPlaying && monster.activeSelf)
		{
			//Turn Off
			isPlaying = false;
			playAudio(0, false);
		}

		// Within 3 units, MonsterChase decides each frame whether the player is caught.
		if (dist <= 3 && monster.activeSelf)
		{
			print("checking");
			MonsterChase.Ins.KillCheck();
		}


		//Our Flashlight Controls
		if (Input.GetKeyDown(KeyCode.F) && DataManager.Ins._hasFlashLight && 
			!DataManager.Ins.dying && canTurnOnFlashlight && !InGameUiHandler.Ins.optionsPanelToggle ||
			Input.GetKeyDown(KeyCode.JoystickButton3) && DataManager.Ins._hasFlashLight &&
			!DataManager.Ins.dying && canTurnOnFlashlight && !InGameUiHandler.Ins.optionsPanelToggle)
		{
			// The first successful press records FlashLightOn for loadData.
			if(!firstFlash)
			{
				firstFlash = true;
				DataManager.Ins.FlashLightOn = true;
			}
			flashLight.GetComponent<Light>().enabled = !flashLight.GetComponent<Light>().enabled;
			AudioManager.Ins.PlaySound(0, 5, 0);
			DataManager.Ins.flashlightOn = !DataManager.Ins.flashlightOn;
			// Turning the light on while not hiding starts a lure of 30 to 59 whole seconds.
			if(!lightRun && flashLight.GetComponent<Light>().enabled && !DataManager.Ins.isHiding && DataManager.Ins.flashlightPower > 0)
			{
				lightEffect = Random.Range(30, 60);
				lightRun = true;
			}
		}

		else if (Input.GetKeyDown(KeyCode.F) && DataManager.Ins._hasFlashLight &&
			!DataManager.Ins.dying && !canTurnOnFlashlight && !InGameUiHandler.Ins.optionsPanelToggle ||
			Input.GetKeyDown(KeyCode.JoystickButton3) && DataManager.Ins._hasFlashLight &&
			!DataManager.Ins.dying && !canTurnOnFlashlight && !InGameUiHandler.Ins.optionsPanelToggle)
		{
			AudioManager.Ins.PlaySound(4, 12, 0);
		}

		//Flashlight Power Drain
		if (DataManager.Ins.flashlightOn)
		{
			// Power is counted in seconds of use.
			DataManager.Ins.flashlightPower = DataManager.Ins.flashlightPower - Time.deltaTime;
		
			if (DataManager.Ins.flashlightPower <= 60)
			{
				flashLight.GetComponent<Light>().color = new Color(0.8396f, 0.0673f, 0.1289f);
			}
			
			// Rounding shuts the light off once power drops under 0.5, not only at exactly 0.
			if (Mathf.Round(DataManager.Ins.flashlightPower) == 0)
			{
				flashLight.GetComponent<Light>().enabled = false;
				DataManager.Ins.flashlightOn = false;
				AudioManager.Ins.PlaySound(4, 13, 0);
				canTurnOnFlashlight = false;
			}

			// The discovery roll runs only inside the light-on block. It needs the player hiding
			// near the monster, no check in cooldown, and more than four seconds since hiding.
			if(DataManager.Ins.isHiding &&  MonsterChase.Ins.hideProximity && !cantCheck && !justHid)
			{
				MonsterChase.Ins.canHideCheck = true;

				if (!rangeChosen)
				{
					attackChance = Random.Range(0, 100);
					rangeChosen = true;
				}

				// Any roll from 0 to 51 ends with willDie set and a 10 to 19 second wait. Rolls of
				// 50 and up also draw a checkTime of 2 to 4 seconds, so 50 and 51 pass through
				// both branches.
				if (rangeChosen && !countDownChosen)
				{
					if(attackChance >= 50)
					{
						hidingWait = Random.Range(10, 20);
						checkTime = Random.Range(2, 5);
						countDownChosen = true;
					}

					if(attackChance <= 51)
					{
						hidingWait = Random.Range(10, 20);
						print("kill: " + hidingWait);
						willDie = true;
						countDownChosen = true;
					}
				}
			}
		}

		// Once a draw is made, this countdown continues whether or not the light is on.
		if (countDownChosen)
		{
			if(hidingWait > 0)
			{
				hidingWait -= Time.deltaTime;
			}

			// Rounding makes this fire once hidingWait drops under 0.5. hideDie limits PreDeath to
			// one call, with 3 when crouched and 4 otherwise; the cooldown and reset run only when
			// the roll passed.
			if(Mathf.Round(hidingWait) == 0)
			{
				if (willDie && DataManager.Ins.playerCrouch && !hideDie)
				{
					CamManager.Ins.PreDeath(3);
					hideDie = true;
				}
				if (willDie && !hideDie)
				{
					CamManager.Ins.PreDeath(4);
					hideDie = true;
				}
				else if (!willDie)
				{
					MonsterChase.Ins.canHideCheck = false;
					cantCheck = true;
					checkTime -= Time.deltaTime;
					if(Mathf.Round(checkTime) == 0)
					{
						countDownChosen = false;
						rangeChosen = false;
						cantCheck = false;
						MonsterChase.Ins.looking = false;
						MonsterChase.Ins.HideCheckReset();
					}
				}
			}
		}

		// The lure pauses while a chase is on. While time remains, the goal is set to the player
		// each frame; when lightEffect rounds to 0, the goal goes back to oldNode.
		if (DataManager.Ins.monsterOut && lightRun && !MonsterChase.Ins.chaseOn)
		{
		
			if(lightEffect > 0)
			{
				lightEffect -= Time.deltaTime;
				MonsterChase.Ins.goal = MonsterChase.Ins.player;
			}
			else if(Mathf.Round(lightEffect) == 0)
			{
				lightRun = false;
				MonsterChase.Ins.goal = MonsterChase.Ins.oldNode;
			}
		}


		//Crouching Checks
		if (Input.GetKeyDown(KeyCode.LeftControl) && !inTerminal && GetComponent<FirstPersonController>().enabled && !crouchActive || 
			Input.GetKeyDown(KeyCode.JoystickButton1) && !inTerminal && GetComponent<FirstPersonController>().enabled && !crouchActive)
		{
			if (!DataManager.Ins.playerCrouch)
			{
				Crouching(true);
			}
			else if(DataManager.Ins.playerCrouch)
			{
				RayCheck();
			}

		}

	}
}
