/*
 * Opens and closes the options panel on Escape; the interaction rays may cast only while it is
 * closed. Death shows a death screen after a delay and frees the cursor.
 */
using System.Collections;
using UnityEngine;

public class InGameUiHandler : MonoBehaviour
{
    public static InGameUiHandler Ins;

    public bool optionsPanelToggle;
    public bool canCast = true;
    public GameObject optionsPanel;
    public GameObject[] deathScreens;

    void Awake()
    {
        Ins = this;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            optionsPanelToggle = !optionsPanelToggle;
            optionsPanel.SetActive(optionsPanelToggle);
            canCast = !optionsPanelToggle;
        }
    }

    public void Death(float delay, int key)
    {
        StartCoroutine(ShowDeath(delay, key));
    }

    IEnumerator ShowDeath(float delay, int key)
    {
        yield return new WaitForSeconds(delay);
        deathScreens[key].SetActive(true);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }
}
