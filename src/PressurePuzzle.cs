/*
 * Runs a valve-and-lever puzzle that opens a door. Turning all four valves, recorded in
 * DataManager, turns the notice light green and makes the three switches usable. At Start a random
 * order of the switches and a random flip count of 1 to 3 for each are chosen. Only one switch is
 * unlocked at a time; flipping it its required number of times locks it and unlocks the next, and
 * the last one solves the puzzle. Flipping any locked switch starts PuzzleReset, which zeroes the
 * counts and returns the levers and the wheel to their starting state. LoadValveData and LoadData
 * restore visuals without replaying the solve sound or setting the DataManager flags.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class PressurePuzzle : MonoBehaviour
{
    public static PressurePuzzle Ins;

    public GameObject switch1;
    public GameObject switch2;
    public GameObject switch3;
    public GameObject valve1;
    public GameObject valve2;
    public GameObject valve3;
    public GameObject valve4;

    public Light noticeLight;
    public Material noticeMat;
    public Material wheelLED;
    public GameObject Door;
    public GameObject Wheel;

    /// <summary>
    /// Required flips per switch, each 1 to 3; switchNCount holds the flips made so far since the
    /// last reset.
    /// </summary>
    int switch1Val;
    int switch2Val;
    int switch3Val;
    int switch1Count;
    int switch2Count;
    int switch3Count;
    /// <summary>
    /// A true lock means flipping that switch counts as a mistake and triggers PuzzleReset.
    /// </summary>
    bool lock1;
    bool lock2;
    bool lock3;
    /// <summary>
    /// Current lever positions; the rest positions are false, true, false, and PuzzleReset flips
    /// back any lever that is away from its rest position.
    /// </summary>
    bool s1Flip;
    bool s2Flip;
    bool s3Flip;
    /// <summary>
    /// Picks the switch order: 1 means 1, 2, 3; 2 means 2, 3, 1; 3 means 3, 1, 2.
    /// </summary>
    int puzzleChoice;
    /// <summary>
    /// True while PuzzleReset runs; a flip's tween then leaves its lever on layer 0.
    /// </summary>
    bool resetting;

    void Start()
    {
        Ins = this;

        // Random.Range with int arguments excludes the maximum, so this gives 1, 2 or 3.
        puzzleChoice = UnityEngine.Random.Range(1, 4);
        print(puzzleChoice);

        switch1Val = UnityEngine.Random.Range(1, 4);
        switch2Val = UnityEngine.Random.Range(1, 4);
        switch3Val = UnityEngine.Random.Range(1, 4);
        print(switch1Val + " - " + switch2Val + " - " + switch3Val);

        noticeMat.EnableKeyword("_EMISSION");
        noticeMat.SetColor("_EmissionColor", new Color(1.1486f, 0.0f, 0.0103f));

        wheelLED.EnableKeyword("_EMISSION");
        wheelLED.SetColor("_EmissionColor", new Color(1.4528f, 0.9841f, 0.3083f));

        noticeLight.color = new Color(1f, 0.0f, 0.0f);
        // Matches the rest positions PuzzleReset restores; switch2 starts in the opposite position
        // to the other two levers.
        s1Flip = false;
        s2Flip = true;
        s3Flip = false;
    }

    /// <summary>
    /// Unlocks only the first switch of the chosen order; SwitchRotate hands the unlock on from
    /// there.
    /// </summary>
    void SwitchStart() //Initiate switch lock
    {
        switch (puzzleChoice)
        {
            case 1:

                lock1 = false;
                lock2 = true;
                lock3 = true;

                break;

            case 2:

                lock1 = true;
                lock2 = false;
                lock3 = true;

                break;

            case 3:

                lock1 = true;
                lock2 = true;
                lock3 = false;

                break;
        }
    }

    /// <summary>
    /// Keys 1 to 4 replay a valve's turn and disable it without touching the DataManager flags; key
    /// 5 repeats the all-valves unlock from ValveCheck.
    /// </summary>
    public void LoadValveData(int key)
    {
        switch (key)
        {
            case 1:

                // Layer 0 is what this class sets on objects that should no longer respond, and 8
                // when they should respond again.
                valve1.layer = 0;
                valve1.GetComponentInParent<Animator>().Play("Turn");
                break;

            case 2:

                valve2.layer = 0;
                valve2.GetComponentInParent<Animator>().Play("Turn");
                break;

            case 3:

                valve3.layer = 0;
                valve3.GetComponentInParent<Animator>().Play("Turn");
                break;

            case 4:

                valve4.layer = 0;
                valve4.GetComponentInParent<Animator>().Play("Turn");
                break;

            case 5:

                noticeMat.EnableKeyword("_EMISSION");
                noticeMat.SetColor("_EmissionColor", new Color(0f, 0.9693f, 0.0203f));
                switch1.layer = 8;
                switch2.layer = 8;
                switch3.layer = 8;
                noticeLight.color = new Color(0f, 1f, 0f);
                SwitchStart();
                break;
        }
    }

    /// <summary>
    /// Records the valve in DataManager, then checks all four flags, so the switches unlock on
    /// whichever valve is turned last, in any order.
    /// </summary>
    public void ValveCheck(int vKey)
    {
        if (vKey == 1)
        {
            DataManager.Ins.valve1Turn = true;
            valve1.layer = 0;
            valve1.GetComponentInParent<Animator>().Play("Turn");
        }
        if (vKey == 2)
        {
            DataManager.Ins.valve2Turn = true;
            valve2.layer = 0;
            valve2.GetComponentInParent<Animator>().Play("Turn");
        }
        if (vKey == 3)
        {
            DataManager.Ins.valve3Turn = true;
            valve3.layer = 0;
            valve3.GetComponentInParent<Animator>().Play("Turn");
        }
        if (vKey == 4)
        {
            DataManager.Ins.valve4Turn = true;
            valve4.layer = 0;
            valve4.GetComponentInParent<Animator>().Play("Turn");
        }

        if (DataManager.Ins.valve1Turn && DataManager.Ins.valve2Turn && DataManager.Ins.valve3Turn && DataManager.Ins.valve4Turn)
        {
            noticeMat.EnableKeyword("_EMISSION");
            noticeMat.SetColor("_EmissionColor", new Color(0f, 0.9693f, 0.0203f));
            switch1.layer = 8;
            switch2.layer = 8;
            switch3.layer = 8;
            noticeLight.color = new Color(0f, 1f, 0f);
            SwitchStart();
        }
    }

    void Flip(bool flip, GameObject lever)
    {
        print(lever.name);
        if (flip == true)
        {
            lever.layer = 0;
            // Relative move of 7.5 units up; the lever sits on layer 0 for the 0.2 s bounce and
            // returns to layer 8 when the tween ends, so it cannot be flipped again mid-motion. It
            // stays on 0 during a reset or once the puzzle is solved.
            lever.transform.DOLocalMove(new Vector3(0.0f, 7.5f, 0.0f), 0.2f).SetRelative().SetEase(Ease.OutBounce).OnComplete(() => { if (!resetting && !DataManager.Ins.pressureSolved) lever.layer = 8; });
            AudioManager.Ins.PlaySound(4, 7, 7);
        }
        else if (flip == false)
        {
            lever.layer = 0;
            lever.transform.DOLocalMove(new Vector3(0.0f, -7.5f, 0.0f), 0.2f).SetRelative().SetEase(Ease.OutBounce).OnComplete(() => { if (!resetting && !DataManager.Ins.pressureSolved) lever.layer = 8; });
            AudioManager.Ins.PlaySound(4, 8, 7);
        }

    }

    /// <summary>
    /// Keys 1 and 3 rotate the wheel 60 degrees relative in opposite directions; key 2 turns it
    /// back toward the world origin on the X axis only.
    /// </summary>
    void RotateWheel(int key)
    {
        if (key == 1) //Number increases to toggle
        {
            Wheel.transform.DOLocalRotate(new Vector3(-60.0f, 0.0f, 0.0f), 3.0f).SetRelative().SetEase(Ease.OutBounce);
            AudioManager.Ins.PlaySound(4, 9, 7);
        }
        else if (key == 2)//Back to default
        {
            Wheel.transform.DOLookAt(new Vector3(0.0f, 0.0f, 0.0f), 2.0f, AxisConstraint.X).SetEase(Ease.OutBounce);
            AudioManager.Ins.PlaySound(4, 1, 1);
        }
        else if (key == 3) //Correct!
        {
            Wheel.transform.DOLocalRotate(new Vector3(60.0f, 0.0f, 0.0f), 3.0f).SetRelative().SetEase(Ease.OutBounce);
            AudioManager.Ins.PlaySound(4, 9, 7);
        }
    }

    /// <summary>
    /// Each choice block differs only in which switch hands the unlock to which and which one calls
    /// Solved. Example with puzzleChoice 1 and values 2, 1, 3: flip switch1 twice, then switch2
    /// once, then switch3 three times. A third flip of switch1 hits a locked switch and resets
    /// everything.
    /// </summary>
    public void SwitchRotate(int key)
    {
        if (puzzleChoice == 1)
        {
            switch (key)
            {
                case 1:
                    {
                        // The lever moves on every flip, even a wrong one, before the lock is
                        // checked.
                        s1Flip = !s1Flip;

                        Flip(s1Flip, switch1);

                        if (!lock1)
                        {
                            switch1Count++;
                            // Once the count reaches the target the switch locks, so its counter
                            // cannot pass its value; one more flip is treated as a mistake.
                            if (switch1Count == switch1Val)
                            {
                                lock1 = true;
                                lock2 = false;
                                lock3 = true;
                                RotateWheel(1);
                            }
                        }
                        else if (lock1)
                        {
                            StartCoroutine("PuzzleReset");
                        }
                        break;
                    }
                case 2:
                    {
                        s2Flip = !s2Flip;

                        Flip(s2Flip, switch2);

                        if (!lock2)
                        {
                            switch2Count++;
                            if (switch2Count == switch2Val)
                            {
                                lock1 = true;
                                lock2 = true;
                                lock3 = false;
                                RotateWheel(1);
                            }
                        }
                        else if (lock2)
                        {
                            StartCoroutine("PuzzleReset");
                        }
                        break;
                    }
                case 3:
                    {
                        s3Flip = !s3Flip;

                        Flip(s3Flip, switch3);

                        if (!lock3)
                        {
                            switch3Count++;
                            if (switch3Count == switch3Val)
                            {
                                RotateWheel(3);
                                Solved();
                            }
                        }
                        else if (lock3)
                        {
                            StartCoroutine("PuzzleReset");
                        }
                        break;
                    }
            }
        }
        // Separate ifs rather than else-if, but puzzleChoice holds one value, so only one block
        // runs per call.
        if (puzzleChoice == 2)
        {
            switch (key)
            {
                case 1:
                    {
                        s1Flip = !s1Flip;

                        Flip(s1Flip, switch1);

                        if (!lock1)
                        {
                            switch1Count++;
                            if (switch1Count == switch1Val)
                            {
                                RotateWheel(3);
                                Solved();
                            }
                        }
                        else if (lock1)
                        {
                            StartCoroutine("PuzzleReset");
                        }
                        break;
                    }
                case 2:
                    {
                        s2Flip = !s2Flip;

                        Flip(s2Flip, switch2);

                        if (!lock2)
                        {
                            switch2Count++;
                            if (switch2Count == switch2Val)
                            {
                                lock2 = true;
                                lock3 = false;
                                lock1 = true;
                                RotateWheel(1);
                            }
                        }
                        else if (lock2)
                        {
                            StartCoroutine("PuzzleReset");
                        }
                        break;
                    }
                case 3:
                    {
                        s3Flip = !s3Flip;

                        Flip(s3Flip, switch3);

                        if (!lock3)
                        {
                            switch3Count++;
                            if (switch3Count == switch3Val)
                            {
                                lock3 = true;
                                lock1 = false;
                                lock2 = true;
                                RotateWheel(1);
                            }
                        }
                        else if (lock3)
                        {
                            StartCoroutine("PuzzleReset");
                        }
                        break;
                    }
            }
        }
        if (puzzleChoice == 3)
        {
            switch (key)
            {
                case 1:
                    {
                        s1Flip = !s1Flip;

                        Flip(s1Flip, switch1);

                        if (!lock1)
                        {
                            switch1Count++;
                            if (switch1Count == switch1Val)
                            {
                                lock1 = true;
                                lock2 = false;
                                lock3 = true;
                                RotateWheel(1);
                            }
                        }
                        else if (lock1)
                        {
                            StartCoroutine("PuzzleReset");
                        }
                        break;
                    }
                case 2:
                    {
                        s2Flip = !s2Flip;

                        Flip(s2Flip, switch2);

                        if (!lock2)
                        {
                            switch2Count++;
                            if (switch2Count == switch2Val)
                            {
                                RotateWheel(3);
                                Solved();
                            }
                        }
                        else if (lock2)
                        {
                            StartCoroutine("PuzzleReset");
                        }
                        break;
                    }
                case 3:
                    {
                        s3Flip = !s3Flip;

                        Flip(s3Flip, switch3);

                        if (!lock3)
                        {
                            switch3Count++;
                            if (switch3Count == switch3Val)
                            {
                                lock3 = true;
                                lock1 = false;
                                lock2 = true;
                                RotateWheel(1);
                            }
                        }
                        else if (lock3)
                        {
                            StartCoroutine("PuzzleReset");
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Switches are disabled for the whole reset, about 2 s, so no flip can land while the counts
    /// and lever positions are being restored.
    /// </summary>
    IEnumerator PuzzleReset()
    {
        resetting = true;
        switch1.layer = 0;
        switch2.layer = 0;
        switch3.layer = 0;

        yield return new WaitForSeconds(1.0f);
        // Counts are cleared before SwitchStart so the re-unlocked first switch starts again from
        // zero.
        switch1Count = 0;
        switch2Count = 0;
        switch3Count = 0;

        SwitchStart();
        RotateWheel(2);

        // Only levers away from their rest position are flipped back, so each returns with a
        // single tween.
        if (s1Flip)
        {
            s1Flip = false;
            Flip(s1Flip, switch1);
        }
        if (!s2Flip)
        {
            s2Flip = true;
            Flip(s2Flip, switch2);
        }
        if (s3Flip)
        {
            s3Flip = false;
            Flip(s3Flip, switch3);
        }
        yield return new WaitForSeconds(1.0f);
        resetting = false;
        switch1.layer = 8;
        switch2.layer = 8;
        switch3.layer = 8;
    }

    /// <summary>
    /// Opens the door and lights the wheel green like Solved, but without the sound or setting
    /// pressureSolved.
    /// </summary>
    public void LoadData()
    {
        switch1.layer = 0;
        switch2.layer = 0;
        switch3.layer = 0;

        wheelLED.EnableKeyword("_EMISSION");
        wheelLED.SetColor("_EmissionColor", new Color(0f, 0.9693f, 0.0203f));

        Door.GetComponentInParent<Animator>().Play("Open");
    }

    void Solved()
    {
        switch1.layer = 0;
        switch2.layer = 0;
        switch3.layer = 0;

        wheelLED.EnableKeyword("_EMISSION");
        wheelLED.SetColor("_EmissionColor", new Color(0f, 0.9693f, 0.0203f));

        Door.GetComponentInParent<Animator>().Play("Open");
        AudioManager.Ins.PlaySound(4, 16, 7);
        // Shared flag marking the puzzle solved; all three switches are already on layer 0, so no
        // further flip can reach SwitchRotate.
        DataManager.Ins.pressureSolved = true;
    }
}
