/*
 * Shows the prologue: text types out from inputText into displayText while a spinner turns and a
 * skip prompt fades in and out. With no input, the next scene starts loading after about 77 s.
 * Space or joystick button 4 shows the full text at once and loads the scene immediately; done
 * keeps the scene from loading a second time.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class PrologueLoader : MonoBehaviour
{
    [SerializeField]
    private int scene;

    [SerializeField]
    private Image Spin;

    [SerializeField]
    private Text displayText;

    [SerializeField]
    private Text inputText;

    public Image skip;
    bool done = false;
    public AudioSource music;

    void Awake()
    {
        StartCoroutine("LoadNewScene");
        StartCoroutine("Type");
    }

    void Update()
    {
        // Turns the spinner 60 degrees per second clockwise, independent of frame rate.
        Spin.transform.Rotate(new Vector3(0f, 0f, -1f) * Time.deltaTime * 60);

        if (!done && (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Joystick1Button4)))
        {
            done = true;
            StopCoroutine("Type");
            StopCoroutine("LoadNewScene");
            displayText.text = inputText.text;
            SceneManager.LoadSceneAsync(scene);
        }
    }

    IEnumerator Type()
    {
        // At 0.05 s per character the text appears at 20 characters a second, so a 400-character
        // story takes 20 s after this 2 s delay.
        yield return new WaitForSeconds(2.0f);

        foreach (char letter in inputText.text.ToCharArray())
        {
            displayText.text += letter;
            yield return new WaitForSeconds(0.05f);
        }
    }

    IEnumerator LoadNewScene()
    {
        // Timeline: prompt fades in at 6 s, fades out and is destroyed at about 13 s, and the
        // scene load starts at 77 s.
        yield return new WaitForSeconds(6.0f);

        skip.DOColor(new Color(1f, 1f, 1f, 1f), 1.0f);

        yield return new WaitForSeconds(6.0f);

        skip.DOColor(new Color(1f, 1f, 1f, 0f), 1.0f).OnComplete(() => Destroy(skip));

        yield return new WaitForSeconds(65.0f);

        done = true;
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);

        while (!async.isDone)
        {
            yield return null;
        }
    }
}
