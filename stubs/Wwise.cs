// Stand-in for the Wwise sound engine and its Unity objects (not Wwise): nothing is heard; every call prints one
// `[Wwise] ...` line, and posting an event returns a playing id (1, 2, 3...).
using System;
using System.Globalization;
using UnityEngine;

namespace AK.Wwise
{
    internal static class WwiseLog
    {
        static uint lastPlayingId;
        internal static void Line(string text) => Console.WriteLine("[Wwise] " + text);
        internal static string On(GameObject go) => go != null ? go.name : "null";
        internal static uint Post(string eventName, GameObject go)
        {
            Line("Post " + eventName + " on " + On(go));
            return ++lastPlayingId;
        }
    }

    // Each object is named after the serialised field that holds it.
    public class BaseType
    {
        public string Name;
    }

    public class Event : BaseType
    {
        public uint Post(GameObject gameObject) => WwiseLog.Post(Name, gameObject);
        /// <summary>
        /// The real Event.Stop fades the sound over transitionDuration along the given curve. This
        /// stub ignores both arguments and only prints a line.
        /// </summary>
        public void Stop(GameObject gameObject, int transitionDuration = 0,
            AkCurveInterpolation curveInterpolation = AkCurveInterpolation.AkCurveInterpolation_Linear) =>
            WwiseLog.Line("Stop " + Name + " on " + WwiseLog.On(gameObject));
    }

    public class State : BaseType
    {
        public void SetValue() => WwiseLog.Line("State " + Name);
    }

    public class Bank : BaseType
    {
        public void Load() => WwiseLog.Line("Load bank " + Name);
    }
}

public enum AkCurveInterpolation { AkCurveInterpolation_Linear }

public enum AkCallbackType { AK_EndOfEvent }

public static class AkSoundEngine
{
    public static uint PostEvent(string eventName, GameObject gameObject) => AK.Wwise.WwiseLog.Post(eventName, gameObject);

    public static void SetSwitch(string switchGroup, string switchState, GameObject gameObject) =>
        AK.Wwise.WwiseLog.Line("SetSwitch " + switchGroup + "=" + switchState + " on " + AK.Wwise.WwiseLog.On(gameObject));

    public static void SetRTPCValue(string name, float value) =>
        AK.Wwise.WwiseLog.Line("SetRTPCValue " + name + "=" + value.ToString(CultureInfo.InvariantCulture));

    /// <summary>
    /// Like Stop, the fade arguments are ignored here.
    /// </summary>
    public static void StopPlayingID(uint playingId, int transitionDuration = 0, AkCurveInterpolation curveInterpolation = AkCurveInterpolation.AkCurveInterpolation_Linear) =>
        AK.Wwise.WwiseLog.Line("StopPlayingID " + playingId);
}
