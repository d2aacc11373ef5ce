/*
 * Leads the tutorial: shows one prompt a step (crouch, then the next once the player has crouched,
 * the puzzle room, the hall), locks the camera for the pod ride, and starts the main level.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Ins;

    public bool crouchTrigger;
    /// <summary>
    /// 0 crouch, 1 after the crouch, 2 puzzle room, 3 hall.
    /// </summary>
    public GameObject[] prompts;
    public float podRide = 5;
    public int gameScene = 3;
    int step;

    void Awake()
    {
        Ins = this;
    }

    void Start()
    {
        ShowPrompt(0);
    }

    void Update()
    {
        if (crouchTrigger && step == 0)
        {
            ShowPrompt(1);
        }
    }

    void ShowPrompt(int key)
    {
        step = key;
        for (int i = 0; i < prompts.Length; i++)
        {
            prompts[i].SetActive(i == key);
        }
    }

    public void PuzzleRoom()
    {
        ShowPrompt(2);
    }

    public void HallEnter()
    {
        ShowPrompt(3);
    }

    public void PodEnter()
    {
        StartCoroutine(PodRide());
    }

    IEnumerator PodRide()
    {
        PlayerBehaviorTut.Ins.CamLock();
        yield return new WaitForSeconds(podRide);
        PlayerBehaviorTut.Ins.CamLock();
    }

    IEnumerator EnterGame()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(gameScene);

        while (!async.isDone)
        {
            yield return null;
        }
    }

    IEnumerator CollarReset()
    {
        PlayerBehaviorTut.Ins.ResetCounter();
        yield break;
    }
}
