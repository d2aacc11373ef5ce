/*
 * Plays the camera's death when a hiding player is found: key 3 crouched, key 4 standing.
 */
using UnityEngine;

public class CamManager : MonoBehaviour
{
    public static CamManager Ins;

    public Animator camAnim;

    void Awake()
    {
        Ins = this;
    }

    public void PreDeath(int key)
    {
        switch (key)
        {
            case 3:
                camAnim.Play("CrouchDeath");
                break;

            case 4:
                camAnim.Play("StandDeath");
                break;
        }
        PlayerBehavior.Ins.HideDeath(1);
        PlayerBehavior.Ins.HideDeath(2);
        InGameUiHandler.Ins.Death(3f, key);
    }
}
