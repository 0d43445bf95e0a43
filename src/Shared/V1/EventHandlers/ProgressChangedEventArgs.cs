using System;

namespace Quaretix.Installer.Shared.V1.EventHandlers
{
    /// <summary>
    /// Progress of a download (Value of Total bytes) or of an install step (Percent, or
    /// indeterminate while the step cannot tell).
    /// </summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(bool isIndeterminate, double percent, long value = 0, long total = 0)
        {
            IsIndeterminate = isIndeterminate;
            Percent = percent;
            Value = value;
            Total = total;
        }

        public bool IsIndeterminate { get; }
        public double Percent { get; }
        public long Value { get; }
        public long Total { get; }
    }
}
