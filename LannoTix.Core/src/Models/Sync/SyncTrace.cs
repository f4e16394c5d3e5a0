/*
 * Records one synchronization run for serialization: its type, status, message, error details,
 * start and end times, and a text timeline. StartTimer must run first: it stamps StartDate and
 * starts the stopwatches that AddStep reads. StopTimer appends the last line and stamps EndDate.
 * ComputeDuration then derives Duration, which stays out of the JSON.
 */
using System.Diagnostics;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using Newtonsoft.Json;


namespace LannoTix.Core.Models.Sync;

public class SyncTrace
{
    /// <summary>
    /// _timer measures time since StartTimer; _intermediate measures time since the previous step
    /// and is restarted by AddStep.
    /// </summary>
    private Stopwatch _timer;
    private Stopwatch _intermediate;
    private bool _isStarted;

    public SyncTrace(SyncType type)
    {
        this.SyncType = type;
        this.Status = MessageType.VeryShortInformation;
    }

    [JsonProperty(PropertyName = "st")]
    public SyncType SyncType { get; set; }

    [JsonProperty(PropertyName = "sa")]
    public MessageType Status { get; set; }

    [JsonProperty(PropertyName = "sd")]
    public DateTime StartDate { get; set; }

    [JsonProperty(PropertyName = "ed")]
    public DateTime EndDate { get; set; }

    [JsonProperty(PropertyName = "t")]
    public string Timer { get; set; }

    [JsonProperty(PropertyName = "m")]
    public string Message { get; set; }

    /// <summary>
    /// Exception description filled only if there is an error.
    /// </summary>
    [JsonProperty(PropertyName = "em")]
    public string ErrorInfo { get; set; }

    [JsonIgnore]
    public string Duration { get; set; }

    public void ComputeDuration()
    {
        // Formats milliseconds with the custom pattern "### ###", whose space groups thousands,
        // e.g. 1234.6 ms gives "1 235 ms".
        this.Duration=(this.EndDate - this.StartDate).TotalMilliseconds.ToString("### ###") + " ms";
    }

    public void SetExceptionInfo(Exception e, string message)
    {
        this.Message = message;
        this.Status = MessageType.Error;
        this.ErrorInfo = $"{e.GetType()} : {e.Message}\n{e.StackTrace}";
    }

    public void SetMessage(MessageType status, string message)
    {
        this.Status = status;
        this.Message = message;
    }

    public void StartTimer()
    {
        this.StartDate = MobileUnity.Resolve<IDateTimeService>().Now;
        this.Timer = $"Start \n";
        this._timer = new Stopwatch();
        this._timer.Start();
        this._intermediate = new Stopwatch();
        this._intermediate.Start();
        this._isStarted = true;
    }

    /// <summary>
    /// Does nothing before StartTimer or after StopTimer. Otherwise it appends the step with total
    /// elapsed time and, in parentheses, the time since the last step.
    /// </summary>
    public void AddStep(string stepDescription)
    {
        if (!this._isStarted) return;
        var time = this._timer.Elapsed;
        this._intermediate.Stop();
        this.Timer += $"{stepDescription} : {time.TotalMilliseconds:### ###} ms ({this._intermediate.Elapsed.TotalMilliseconds:### ###} ms)\n";
        this._intermediate.Restart();
    }

    /// <summary>
    /// Needs a prior StartTimer, which creates the stopwatches; it clears _isStarted so later
    /// AddStep calls are ignored until the next start.
    /// </summary>
    public void StopTimer()
    {
        this._timer.Stop();
        this._intermediate.Stop();
        var time = this._timer.Elapsed;
        this.Timer += $"Stop : {time.TotalMilliseconds:### ###} ms ({this._intermediate.Elapsed.TotalMilliseconds:### ###} ms)";
        this.EndDate = MobileUnity.Resolve<IDateTimeService>().Now;
        this._isStarted = false;
    }
}
