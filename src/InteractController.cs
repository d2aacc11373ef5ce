/*
 * The main level's interaction: inside a puzzle room, a left click casts the centre-screen ray and
 * hands a valve or a switch of the pressure puzzle to it.
 */
using System;
using UnityEngine;

public class InteractController : MonoBehaviour
{
    public static InteractController Ins;

    /// <summary>
    /// The puzzle room the player stands in, 0 outside them.
    /// </summary>
    public int roomNumber;
    public LayerMask interactMask;

    void Awake()
    {
        Ins = this;
    }

    void Update()
    {
        RaycastHit hit;

        if (roomNumber != 0 && Input.GetMouseButtonDown(0) && InGameUiHandler.Ins.canCast &&
            Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out hit, 3, interactMask))
        {
            PressurePuzzle puzzle = PressurePuzzle.Ins;
            GameObject target = hit.transform.gameObject;
            int valve = Array.IndexOf(new[] { puzzle.valve1, puzzle.valve2, puzzle.valve3, puzzle.valve4 }, target) + 1;
            int lever = Array.IndexOf(new[] { puzzle.switch1, puzzle.switch2, puzzle.switch3 }, target) + 1;

            if (valve > 0)
            {
                puzzle.ValveCheck(valve);
            }
            if (lever > 0)
            {
                puzzle.SwitchRotate(lever);
            }
        }
    }
}
