/*
 * Opens the elevator at the end of the main level and moves on to the end scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FinalDoors : MonoBehaviour
{
    public static FinalDoors Ins;

    public Animator elevator;
    public int endScene = 4;

    void Awake()
    {
        Ins = this;
    }

    public void OpenElevator()
    {
        elevator.Play("Open");
    }

    public void EndGameJump()
    {
        SceneManager.LoadScene(endScene);
    }
}
