/*
 * Shuts a puzzle room's door behind the player.
 */
using UnityEngine;

public class DoorControllerPuzzle : MonoBehaviour
{
    public static DoorControllerPuzzle Ins;

    /// <summary>
    /// The door animators of rooms 1 to 4, in order.
    /// </summary>
    public Animator[] doors;
    public bool Epressed;

    void Awake()
    {
        Ins = this;
    }

    public void ShutDoor(int room)
    {
        doors[room - 1].Play("Close");
    }
}
