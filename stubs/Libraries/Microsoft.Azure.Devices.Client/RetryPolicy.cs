// Stand-in for the retry policies of Microsoft.Azure.Devices.Client: IRetryPolicy, ExponentialBackoff, NoRetry.
using System;

namespace Microsoft.Azure.Devices.Client
{
    /// <summary>How DeviceClient reconnects after losing the link. Only the two policies below are understood; any other counts as no retry.</summary>
    public interface IRetryPolicy
    {
    }

    internal interface IRetrySchedule
    {
        /// <summary>Whether retry number <paramref name="attempt"/> (0-based) is made, and after which wait.</summary>
        bool ShouldRetry(int attempt, out TimeSpan wait);
    }

    /// <summary>retryCount retries; wait n = min(maxBackoff, minBackoff + deltaBackoff * (2^n - 1) * jitter 0.8..1.2).</summary>
    public sealed class ExponentialBackoff : IRetryPolicy, IRetrySchedule
    {
        private static readonly Random Jitter = new Random();
        private readonly int _retryCount;
        private readonly TimeSpan _minBackoff;
        private readonly TimeSpan _maxBackoff;
        private readonly TimeSpan _deltaBackoff;

        public ExponentialBackoff(int retryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
        {
            if (retryCount < 0) throw new ArgumentOutOfRangeException(nameof(retryCount));
            _retryCount = retryCount;
            _minBackoff = minBackoff;
            _maxBackoff = maxBackoff;
            _deltaBackoff = deltaBackoff;
        }

        bool IRetrySchedule.ShouldRetry(int attempt, out TimeSpan wait)
        {
            wait = TimeSpan.Zero;
            if (attempt >= _retryCount) return false;
            double jitter;
            lock (Jitter) jitter = 0.8 + Jitter.NextDouble() * 0.4;
            double ms = _minBackoff.TotalMilliseconds + _deltaBackoff.TotalMilliseconds * (Math.Pow(2, Math.Min(attempt, 30)) - 1) * jitter;
            wait = TimeSpan.FromMilliseconds(Math.Max(0, Math.Min(ms, _maxBackoff.TotalMilliseconds)));
            return true;
        }
    }

    /// <summary>No reconnect: a lost link is reported as Disconnected at once.</summary>
    public sealed class NoRetry : IRetryPolicy, IRetrySchedule
    {
        bool IRetrySchedule.ShouldRetry(int attempt, out TimeSpan wait)
        {
            wait = TimeSpan.Zero;
            return false;
        }
    }
}
