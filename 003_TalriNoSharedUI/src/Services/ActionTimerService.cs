/*
 * Defines timed log entries, each holding a message and two elapsed values, and a service that
 * keeps a stopwatch, a private list of entries shown read-only, a stopped flag and an OnStop
 * event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TalriNo.SharedUI.Services;

public class ActionLog
{
    public string Message { get; set; }
    public long TimeSinceStart { get; set; }
    public long TimeSinceLast { get; set; }

}

public class ActionTimerService
{
    private Stopwatch stopwatch = new Stopwatch();
    private List<ActionLog> actionLogs = new List<ActionLog>();
    private long lastTime;
    private bool isStopped;
    public event Action OnStop;

    /// <summary>
    /// AsReadOnly wraps the same list rather than copying it, so callers see later entries but
    /// cannot add or remove any.
    /// </summary>
    public IReadOnlyList<ActionLog> ActionLogs => actionLogs.AsReadOnly();
    public bool IsStopped => isStopped;

    public void Start(string message)
    {
    }

    public void Log(string message)
    {
    }

    public void Stop(string message)
    {
    }
}
