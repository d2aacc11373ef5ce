/*
 * Runs the tutorial's interactions by key; key 5 opens the elevator.
 */
using UnityEngine;

public class TutorialPuzzleManager : MonoBehaviour
{
    public static TutorialPuzzleManager Ins;

    public Animator elevator;

    void Awake()
    {
        Ins = this;
    }

    public void InteractRunner(int key)
    {
        switch (key)
        {
            case 5:
                elevator.Play("Open");
                break;
        }
    }
}
