// Stand-in for the Wwise sound engine's C# API: it keeps the last state of each switch group and
// each RTPC value, and writes each posted event. Nothing is played.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    public static readonly Dictionary<string, string> Switches = new Dictionary<string, string>();
    public static readonly Dictionary<string, float> RtpcValues = new Dictionary<string, float>();

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        Console.WriteLine("[sound] " + eventName);
        return 1;
    }

    public static void SetSwitch(string switchGroup, string switchState, GameObject gameObject) => Switches[switchGroup] = switchState;

    public static void SetRTPCValue(string name, float value) => RtpcValues[name] = value;
}
