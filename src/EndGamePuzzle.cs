/*
 * The end scene's wheel puzzle: each click turns a wheel one step, and when every wheel stands at
 * its target step the pod door opens and the player may end the game.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class EndGamePuzzle : MonoBehaviour
{
    public static EndGamePuzzle Ins;

    public Transform[] wheels;
    /// <summary>
    /// The step each wheel must stand at, in the order of wheels.
    /// </summary>
    public int[] targets;
    public int stepsPerTurn = 6;
    public Animator podDoor;
    public Animator entryDoor;
    int[] steps;

    void Awake()
    {
        Ins = this;
    }

    void Start()
    {
        steps = new int[wheels.Length];
    }

    public void MoveWheel(Transform wheel)
    {
        int i = Array.IndexOf(wheels, wheel);
        steps[i] = (steps[i] + 1) % stepsPerTurn;
        wheel.DOLocalRotate(new Vector3(0f, 0f, 360f / stepsPerTurn), 0.5f).SetRelative();

        for (int k = 0; k < wheels.Length; k++)
        {
            if (steps[k] != targets[k])
            {
                return;
            }
        }
        podDoor.Play("Open");
        PlayerBehaviorEnd.Ins.canEnd = true;
    }

    public void CloseDoor()
    {
        entryDoor.Play("Close");
    }
}
