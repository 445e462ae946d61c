// Stand-in for the Flurry analytics Unity wrapper (class FlurryEntry): the calls the game makes record nothing.
using System;
using System.Collections.Generic;

public class FlurryEntry
{
    private static readonly FlurryEntry instance = new FlurryEntry();

    public static FlurryEntry GetInstance() { return instance; }

    public void StartSession() { }
    public void LogEvent(string eventName) { }
    public void LogEvent(string eventName, Dictionary<string, string> parameters) { }
    public void BeginLogEvent(string eventName) { }
    public void BeginLogEvent(string eventName, Dictionary<string, string> parameters) { }
    public void EndLogEvent(string eventName) { }
    public void LogUserID(string userID) { }
    public void LogUserAge(int age) { }
    public void LogException(Exception exception, UnityEngine.Object context) { }
    public void LogError(string errorID, string message, object target) { }
}
