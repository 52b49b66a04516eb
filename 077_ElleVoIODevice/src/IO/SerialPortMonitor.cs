using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// A process-wide instance that retries opening registered ports that are closed. It never
    /// closes or configures a port.
    /// </summary>
    public class SerialPortMonitor : IDisposable
    {
        private Timer checkPortsTimer;

        private List<SerialPort> serialPorts;
        private object syncLock;
        private bool isSuspended;

        // Timer callback re-entry lock
        private int inTimerCallback = 0;

        #region Singleton

        // Thread-safe singleton construction using .NET 4 Lazy<T> this time
        private static readonly Lazy<SerialPortMonitor> instance = new Lazy<SerialPortMonitor>(() => new SerialPortMonitor());

        public static SerialPortMonitor Instance => instance.Value;

        #endregion

        /// <summary>
        /// Prevents a default instance of the <see cref="SerialPortMonitor"/> class from being created.
        /// </summary>
        private SerialPortMonitor()
        {
            serialPorts = new List<SerialPort>();
            syncLock = new object();
        }

        public void Start()
        {
            // The first tick runs at once, and later ticks follow every 20 s.
            checkPortsTimer = new Timer(Action => TimerTick(), null, 0, 20000);
        }

        public void Stop()
        {
            if (checkPortsTimer != null)
            {
                // A due time of 0 runs one more tick straight away and then no further ticks.
                checkPortsTimer.Change(0, Timeout.Infinite);
            }
        }

        private void TimerTick()
        {
            // Is this a re-entrant call - as this is called every timer tick (default 20s)
            // calls may overlap and cause all sorts of chaos.
            if (Interlocked.Exchange(ref inTimerCallback, 1) != 0)
                return;

            IEnumerable<SerialPort> localSerialPorts;
            lock (syncLock)
            {
                // The list is copied under the lock, so ports can be added or removed while the
                // slow Open calls run.
                localSerialPorts = serialPorts?.ToArray() ?? new SerialPort[0];
            }

            try
            {
                foreach (SerialPort port in localSerialPorts.Where(i => !i.IsOpen))
                {
                    if (isSuspended) continue;

                    try
                    {
                        // A failed Open is ignored, and the port is retried on the next tick.
                        port.Open();
                        Trace.WriteLine(string.Format("Serial port monitor reopened port {0}", port.PortName));
                    }
                    catch { }
                }
            }
            catch { }
            finally
            {
                // The guard is released even when a tick fails, so later ticks are not blocked.
                Interlocked.Exchange(ref inTimerCallback, 0);
            }
        }

        public void AddSerialPort(SerialPort port)
        {
            lock (syncLock)
            {
                // Adding the same instance twice has no effect.
                if (serialPorts.Contains(port)) return;

                serialPorts.Add(port);
            }
        }

        public void RemoveSerialPort(SerialPort port)
        {
            lock (syncLock)
            {
                serialPorts.Remove(port);
            }
        }

        public void Suspend()
        {
            isSuspended = true;
        }

        public void Resume()
        {
            isSuspended = false;
        }

        public void Dispose()
        {
            Timer timer = checkPortsTimer;
            // If checkPortsTimer is not null, set it to null and dispose it,
            // otherwise do nothing

            // Using Interlocked.CompareExchange ensures that even if two threads execute in parallel,
            // only one of them will be able to grab a reference to checkPortsTimer, and the other one
            // will get null.

            if (timer != null &&
                Interlocked.CompareExchange(ref checkPortsTimer, null, timer) == timer)
            {
                timer.Dispose();
                checkPortsTimer = null;
            }

            // Add and Remove must not be called after Dispose, because the list is gone.
            lock (syncLock)
            {
                serialPorts?.Clear();
                serialPorts = null;
            }
        }
    }
}
