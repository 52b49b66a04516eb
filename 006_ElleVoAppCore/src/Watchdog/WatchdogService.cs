/*
 * Periodically writes diagnostics to Trace under the System Info category using two thread-pool
 * timers started by Start and disposed by Stop or Dispose. One timer logs the entry assembly's
 * informational version once a day at one minute past midnight; the other logs CPU, memory and
 * free system-drive space every hour from the moment Start runs. The CPU figure depends on state
 * kept between hourly runs, so the first run only reports that it is initializing.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using ElleVo.Common.Time;

namespace ElleVo.AppCore.Watchdog
{
    [Export]
    internal class WatchdogService : IDisposable
    {
        private DateTime _lastCpuCheck = DateTime.UtcNow;
        private Timer _versionTimer;
        private Timer _performanceTimer;
        private TimeSpan _lastCpuTime = TimeSpan.Zero;

        public void Start()
        {
            // Calculate time until one minute past next midnight
            DateTime now = TimeController.UtcNow;
            // For example, started at 22:30 the first version log is due in 1 hour 31 minutes, at
            // 00:01.
            var timeToMidnight = now.Date.AddDays(1).AddMinutes(1) - now;

            // Schedule daily version checks starting at first midnight
            _versionTimer = new Timer(_ => LogNavViewVersion(),
                                    null,
                                    timeToMidnight,
                                    TimeSpan.FromDays(1));

            // Check performance every hour from start
            _performanceTimer = new Timer(_ => LogPerformance(),
                                        null,
                                        TimeSpan.Zero,
                                        TimeSpan.FromHours(1));
        }

        public void Stop()
        {
            _versionTimer?.Dispose();
            _performanceTimer?.Dispose();
        }

        private void LogNavViewVersion()
        {
            try
            {
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                string version = entryAssembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                version = version ?? "No version";

                Trace.WriteLine($"NavView Version: {version}", "System Info");
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Error logging NavView version: {ex.Message}", "System Info");
            }
        }

        private void LogPerformance()
        {
            try
            {
                var currentProcess = Process.GetCurrentProcess();

                // Calculate CPU usage for the last interval
                var currentTime = TimeController.UtcNow;
                var cpuTime = currentProcess.TotalProcessorTime;
                // Zero marks the first run, when no earlier sample exists to take a difference
                // from.
                if (_lastCpuTime != TimeSpan.Zero)
                {
                    var cpuUsedMs = (cpuTime - _lastCpuTime).TotalMilliseconds;
                    var totalMsSinceCheck = (currentTime - _lastCpuCheck).TotalMilliseconds;
                    // Dividing by the wall time of all cores keeps the result in 0 to 100: 720,000
                    // ms of CPU over one hour on 4 cores gives 720000 / (4 × 3,600,000) × 100 =
                    // 5%.
                    var cpuUsagePercent = cpuUsedMs / (Environment.ProcessorCount * totalMsSinceCheck) * 100;

                    Trace.WriteLine($"CPU Usage: {cpuUsagePercent:F2}%", "System Info");
                }
                else
                {
                    Trace.WriteLine("CPU Usage: Initializing...", "System Info");
                }

                // Update for next check
                _lastCpuTime = cpuTime;
                _lastCpuCheck = currentTime;

                // Memory usage in MB
                var memoryUsageMB = currentProcess.PrivateMemorySize64 / 1024 / 1024;
                Trace.WriteLine($"Memory Usage: {memoryUsageMB} MB", "System Info");

                // Disk space for system drive
                var systemDrive = Path.GetPathRoot(Environment.SystemDirectory);
                var drive = new DriveInfo(systemDrive);
                // Also truncated to whole gigabytes, so anything under 1 GB free reports 0.
                var freeSpaceGB = drive.AvailableFreeSpace / 1024 / 1024 / 1024;

                Trace.WriteLine($"Available Disk Space on {systemDrive}: {freeSpaceGB} GB", "System Info");
            }
            catch (Exception ex)
            {
                // Every failure is caught and logged, because an exception escaping a timer
                // callback would end the process.
                Trace.WriteLine($"Error logging system performance: {ex.Message}");
            }
        }

        public void Dispose() => Stop();
    }
}
