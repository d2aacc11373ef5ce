/*
 * Writes the time of day on the end room's monitors.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EndMonitors : MonoBehaviour
{
    public static EndMonitors Ins;

    public Text[] monitorTexts;

    void Awake()
    {
        Ins = this;
    }

    public void TimeUpdate()
    {
        foreach (Text monitor in monitorTexts)
        {
            monitor.text = DateTime.Now.ToString("HH:mm");
        }
    }
}
