/*
 * The end scene's sequences: the entry clip, the pod ride to the last scene, removing the room
 * left behind and showing captions.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndGameSeq : MonoBehaviour
{
    public static EndGameSeq Ins;

    public bool podEnter;
    public AudioSource[] sources;
    /// <summary>
    /// 0 entry, 1 end room, 2 pod.
    /// </summary>
    public AudioClip[] clips;
    public GameObject room;
    public Text caption;
    public float podRide = 8;
    public int lastScene = 5;

    void Awake()
    {
        Ins = this;
    }

    IEnumerator PodEnter()
    {
        PlayerBehaviorEnd.Ins.EndLock();
        sources[1].clip = clips[2];
        sources[1].Play();
        yield return new WaitForSeconds(podRide);
        SceneManager.LoadSceneAsync(lastScene);
    }

    IEnumerator EntrySequence()
    {
        yield return new WaitForSeconds(1f);
        sources[1].clip = clips[0];
        sources[1].Play();
    }

    public void DestroyRoom()
    {
        Destroy(room);
    }

    public void ExternalCC(string text, float seconds)
    {
        caption.text = text;
        StartCoroutine(ClearCC(seconds));
    }

    IEnumerator ClearCC(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        caption.text = "";
    }
}
