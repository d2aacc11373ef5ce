/*
 * Holds the state the scenes share: volume, the player's flashlight and crouch, the monster and
 * hiding flags, and the pressure puzzle's valves. The other scripts read and write it through Ins.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
    public static DataManager Ins;

    public float curVol = 1;
    public bool dying;
    public bool monsterOut;
    public bool isHiding;
    public bool playerCrouch;
    /// <summary>
    /// FlashLightOn records that the light was ever switched on, for loadData; flashlightOn is
    /// whether it is on now.
    /// </summary>
    public bool FlashLightOn;
    public bool flashlightOn;
    /// <summary>
    /// Seconds of light left.
    /// </summary>
    public float flashlightPower;
    public bool _hasFlashLight;
    /// <summary>
    /// How many times the heartbeat has started.
    /// </summary>
    public int proximity;
    public bool StayDown;
    public bool valve1Turn;
    public bool valve2Turn;
    public bool valve3Turn;
    public bool valve4Turn;
    public bool pressureSolved;

    void Awake()
    {
        Ins = this;
    }
}
