/*
 * Keeps an estimate of network time. A background thread polls an NTP client, every 60 seconds
 * after a success and every 3 seconds after a failure, and records each result with the uptime at
 * which it arrived. GetServerTime adds the uptime elapsed since then and stores the result with
 * the uptime in PlayerData, so later calls can extrapolate from that pair without a fresh poll.
 * GetServerOrDeviceTime falls back to the device clock when no estimate exists.
 */
using System;
using System.Threading;
using Networking;
using UnityEngine;

public class TimeManager
{
    private DateTime _lastServerTime;
    private bool _timeInitialized;
    private long _lastSuccessfulNetworkTimePoll;

    private GameManager _gman;
    private Thread _ntpThread;
    /// <summary>
    /// Guards _lastServerTime, which the polling thread writes while game code reads it.
    /// </summary>
    private object _lock = new object();

    public TimeManager(GameManager gman)
    {
        this._gman = gman;
        this._ntpThread = new Thread(PollTimeServer);
        this._ntpThread.Start();
    }

    public void Destroy()
    {
        // The polling loop never exits on its own, so the owner must call this when it is torn
        // down.
        this._ntpThread.Abort();
    }

    public DateTime GetServerTime()
    {
        DateTime time = DateTime.MinValue;
        long uptime = GetUptimeInMillis();

        if (!_lastServerTime.Equals(DateTime.MinValue))
        {
            lock (_lock)
            {
                // A server time received 5000 ms of uptime ago yields that time plus 5 seconds.
                time = _lastServerTime.AddMilliseconds(uptime - _lastSuccessfulNetworkTimePoll);
            }

            _gman.PlayerData.networkDateTimeReference = time;
            _gman.PlayerData.processorTimeReference = uptime;

            return time;
        }
        else
        {
            // NTP time is minimal

            if (_gman.PlayerData.networkDateTimeReference == DateTime.MinValue
                || _gman.PlayerData.processorTimeReference > uptime)
            {
                // no reference, or device as restarted
                Debug.Log("NTP manager: Device restarted, time reference lost");
                return DateTime.MinValue;
            }
            else
            {
                // last time reference exists, and the device has not restarted since
                time = _gman.PlayerData.networkDateTimeReference.AddMilliseconds(uptime - _gman.PlayerData.processorTimeReference);

                // Saving the new pair lets the next call extrapolate from this point.
                _gman.PlayerData.networkDateTimeReference = time;
                _gman.PlayerData.processorTimeReference = uptime;

                return time;
            }

        }
    }

    public DateTime GetServerOrDeviceTime()
    {
        DateTime time = GetServerTime();

        if (time.Equals(DateTime.MinValue))
        {
            time = DateTime.Now;
        }

        return time;
    }

    private void PollTimeServer()
    {
        while (true)
        {


            DateTime netTime = NtpClient.GetNetworkTime();


            if (!netTime.Equals(DateTime.MinValue))
            {
                _lastSuccessfulNetworkTimePoll = GetUptimeInMillis();

                lock (_lock)
                {
                    _lastServerTime = netTime;
                }

                // After a successful read, the next poll waits a minute; failures retry after
                // three seconds.
                Thread.Sleep(60000);
            }
            else
            {
                Thread.Sleep(3000);
            }
        }
    }

    private long GetUptimeInMillis()
    {
        // Masking the sign bit keeps the value non-negative when Environment.TickCount wraps into
        // negative numbers.
        return Environment.TickCount & Int32.MaxValue;
    }
}
