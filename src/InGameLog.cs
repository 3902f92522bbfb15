using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// In-game log: keeps the last log lines the game writes (Application.logMessageReceived).
/// </summary>
public class InGameLog : MonoBehaviour
{
    const int maxLines = 200;

    private Queue<string> lines = new Queue<string>();

    void Awake()
    {
        Application.logMessageReceived += onLogMessage;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= onLogMessage;
    }

    void onLogMessage(string condition, string stackTrace, LogType type)
    {
        if (lines.Count >= maxLines)
        {
            lines.Dequeue();
        }
        lines.Enqueue("[" + type + "] " + condition);
    }
}
