using System;

namespace Garretor.Distributed.ID
{
    /// <summary>
    /// Snowflake ids: milliseconds since the epoch, then the datacenter id, the worker id and a
    /// sequence within the millisecond, from the highest bits down.
    /// </summary>
    public class SnowFlakeIDGenerator : IIDGenerator<long>
    {
        private readonly object _sync = new object();
        private readonly long _node;
        private readonly int _timestampShift;
        private readonly long _sequenceMask;
        private readonly long _epoch;
        private long _lastTimestamp = -1;
        private long _sequence;

        public SnowFlakeIDGenerator(long workerId, long datacenterId, int workerIdBits, int datacenterIdBits, int timestampBits, long epoch)
        {
            int sequenceBits = 63 - timestampBits - datacenterIdBits - workerIdBits;
            _sequenceMask = (1L << sequenceBits) - 1;
            _node = (datacenterId << (sequenceBits + workerIdBits)) | (workerId << sequenceBits);
            _timestampShift = sequenceBits + workerIdBits + datacenterIdBits;
            _epoch = epoch;
        }

        /// <summary>
        /// When the sequence runs out, or the clock goes back, the id takes the next millisecond
        /// after the last one given, so ids keep rising.
        /// </summary>
        public long Create()
        {
            lock (_sync)
            {
                long timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - _epoch;
                if (timestamp > _lastTimestamp)
                {
                    _lastTimestamp = timestamp;
                    _sequence = 0;
                }
                else if (++_sequence > _sequenceMask)
                {
                    _lastTimestamp++;
                    _sequence = 0;
                }
                return (_lastTimestamp << _timestampShift) | _node | _sequence;
            }
        }
    }
}
