/*
 * Polls the dongle on a self-rescheduling timer and turns each reading into license status and
 * feature flags on the shared AppConfiguration. Each tick runs DoQuery, which opens a read-only
 * dongle session and records serial, id and seat counts. It then rejects blacklisted serials,
 * checks the lease and hands the dongle to the register map chosen by its version register. The
 * outcome sets DongleState, whose setter moves the configuration into or out of demo mode. It also
 * sets the next delay: three minutes when valid, retry backoff otherwise. ManageLicense separately
 * runs an external tool to reprogram the dongle.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Caliburn.Micro;
using ElleVo.AppCore.License.DesKey.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.AppCore.License.KeyLok.Models
{
	internal class LicenseManager : ILicenseManager, IDisposable
	{
		/// <summary>
		/// Due immediately at construction. Each tick re-arms it through Change, and Dispose nulls
		/// the field so later ticks stop rescheduling.
		/// </summary>
		private Timer periodicTimer;

		private const string RemoteUpdateToolRelativePath = @"Tools/RemoteUpdateEmailUser.exe";

		private DongleState dongleState;
		/// <summary>
		/// Counts consecutive ticks without a usable dongle and feeds the backoff. A successful
		/// open resets it to zero, even if the license then proves invalid.
		/// </summary>
		private int failureCount = 0;

		public LicenseManager(AppConfiguration appConfiguration)
		{
			AppConfiguration = appConfiguration;
			periodicTimer = new Timer(OnPeriodicTick, null, TimeSpan.Zero, Constants.Never);
		}

		private DongleState DongleState
		{
			get => dongleState;
			// The demo-mode action depends on the old state. Unknown to anything but Valid calls
			// SetAsDemo. NotPresent to Valid cancels the pending demo transition. Valid to
			// NotPresent starts one. Assigning the current value returns early, so repeated
			// failures don't re-trigger these calls.
			set
			{
				if (dongleState == value)
					return;

				switch (dongleState)
				{
					case DongleState.Unknown:
					{
						if (value != DongleState.Valid)
						{
							AppConfiguration.SetAsDemo();
						}
						break;
					}
					case DongleState.NotPresent:
					{
						if (value == DongleState.Valid)
						{
							AppConfiguration.CancelTransitionToDemo();
						}
						break;
					}
					case DongleState.Valid:
					{
						if (value == DongleState.NotPresent)
						{
							AppConfiguration.TransitionToDemo();
						}
						break;
					}
				}

				dongleState = value;
			}
		}

		public AppConfiguration AppConfiguration { get; }

		/// <summary>
		/// With these values, failure count 0 gives exactly 1 s. Count 1 gives about 2 s. Count 3
		/// gives 1 s + 7×~1 s, capped to 5 s.
		/// </summary>
		private readonly IRetryPolicy retryPolicy = new ExponentialRetry(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(1));
		
		public void Initialize()
		{
		}

		private void OnPeriodicTick(object state)
		{
			// All exceptions are swallowed so that the finally block always schedules the next
			// tick; otherwise one failure would stop polling.
			try
			{
				DoQuery();
			}
			catch
			{
			}
			finally
			{
				periodicTimer?.Change(GetPeriodicCheckInterval(), Constants.Never);
			}
		}

		/// <summary>
		/// A valid dongle is rechecked every three minutes. Any other state retries on the backoff
		/// driven by failureCount.
		/// </summary>
		private TimeSpan GetPeriodicCheckInterval()
		{
			switch (DongleState)
			{
				case DongleState.NotPresent:
				case DongleState.Unknown:
				{
					return retryPolicy.NextRetryInterval(failureCount);
				}
				case DongleState.Valid:
				{
					return TimeSpan.FromMinutes(3);
				}
				default:
					return retryPolicy.NextRetryInterval(failureCount);
			}
		}
		
		private void DoQuery()
		{
			try
            {
                using (var dongleApi = DongleApiFactory.CreateReadOnly())
                {
                    // A null session means no dongle was reachable; see the else branch below.
                    if (dongleApi != null)
                    {
                        failureCount = 0;
                        
                        ushort serialNumber = dongleApi.ReadSerialNo();
                        AppConfiguration.LicenseInfoClass.SerialNumber = serialNumber.ToString();
                        AppConfiguration.LicenseInfoClass.LicenseId = dongleApi.ReadGlobalUniqueId().ToString();
                        
                        // Network dongles report live seat usage. A local dongle is shown as one
                        // seat in use out of one.
                        if (dongleApi.DongleImpl.Location == Location.Network)
                        {
                            AppConfiguration.LicenseInfoClass.IsNetworkLicense = true;
                            AppConfiguration.LicenseInfoClass.NetworkSeatsInUse = dongleApi.GetCurrentNumberOfUsers(out var availableSeats);
                            AppConfiguration.LicenseInfoClass.NetworkSeatsAvailable = availableSeats;
                        }
                        else
                        {
                            AppConfiguration.LicenseInfoClass.IsNetworkLicense = false;
                            AppConfiguration.LicenseInfoClass.NetworkSeatsInUse = 1;
                            AppConfiguration.LicenseInfoClass.NetworkSeatsAvailable = 1;
                        }

                        // The blacklist is checked before the lease and register map, so a listed
                        // serial is rejected whatever its registers contain.
                        if (ElleVo.AppCore.License.KeyLok.Models.BlackList.IsBlackListed(serialNumber ))
                        {
                            DongleState = DongleState.NotPresent;
                            AppConfiguration.LicenseInfoClass.LicenseStatus = $"License Invalid (S/N {serialNumber} Blacklisted)";
                            
                        }
                        else if (ValidateLease(dongleApi))
                        {
                            try
                            {
                                // The factory throws for an unsupported map version, and
                                // ApplyLicense can throw for an unknown product type. Both end in
                                // the catch below as "License Error".
                                if (RegisterMapVersionFactory.CreateForVersion(dongleApi).ApplyLicense(AppConfiguration))
                                {
                                    DongleState = DongleState.Valid;
                                    AppConfiguration.LicenseInfoClass.LicenseStatus = "License Valid";                                    
                                }
                                else
                                {
                                    DongleState = DongleState.NotPresent;
                                    AppConfiguration.LicenseInfoClass.LicenseStatus = "License Invalid";
                                }
                            }
                            catch (Exception e)
                            {
                                DongleState = DongleState.NotPresent;
                                AppConfiguration.LicenseInfoClass.LicenseStatus = "License Error";
                                AppConfiguration.LicenseInfoClass.LicenseError = e.Message;
                            }
                        }
                        else
                        {
                            DongleState = DongleState.NotPresent;
                            AppConfiguration.LicenseInfoClass.LicenseStatus = "License Invalid";
                        }
                    }
                    else
                    {
                        // No session counts as a failure, which lengthens the next retry interval.
                        failureCount++;
                        DongleState = DongleState.NotPresent;
                        AppConfiguration.LicenseInfoClass.LicenseStatus = "Unlicensed";
                    }
                }

			}
			catch (Exception e)
            {
                // Failures while opening or reading the dongle also count toward the backoff.
                failureCount++;
                DongleState = DongleState.NotPresent;
                AppConfiguration.LicenseInfoClass.LicenseStatus = "License Error";
                AppConfiguration.LicenseInfoClass.LicenseError = e.Message;
			}

			// Runs after every query, success or failure, so listeners see the updated status.
			AppConfiguration.NotifyChanged();
		}
		
		/// <summary>
		/// A missing expiration date counts as a valid lease. Only a date earlier than the local
		/// time fails the check. The date and lease status are stored on LicenseInfoClass either
		/// way.
		/// </summary>
		private bool ValidateLease(DongleApi dongleApi)
		{
			AppConfiguration.LicenseInfoClass.LeaseExpirationDate = dongleApi.GetExpirationDate();
			if (AppConfiguration.LicenseInfoClass.LeaseExpirationDate.HasValue)
			{
				if (TimeController.LocalNow > AppConfiguration.LicenseInfoClass.LeaseExpirationDate.GetValueOrDefault())
				{
					AppConfiguration.LicenseInfoClass.LeaseStatus = "Lease expired.";
					return false;
				}

				AppConfiguration.LicenseInfoClass.LeaseStatus = "Lease valid.";
				return true;
			}
			
			AppConfiguration.LicenseInfoClass.LeaseStatus = "No lease date set.";
			return true;
		}

		public Screen CreateManageLicenseViewModel()
		{
            return new ElleVo.AppCore.License.KeyLok.ViewModels.KeyLokLicenseViewModel(this);
		}
		
		/// <summary>
		/// GetTempFileName creates an empty file under a unique name. Deleting it and creating a
		/// directory at the same path reuses that unique name for a folder.
		/// </summary>
		public string GetTemporaryDirectory()
		{
			var tempDirectory = Path.GetTempFileName();
			File.Delete(tempDirectory);
			Directory.CreateDirectory(tempDirectory);

			return tempDirectory;
		}

		public void ManageLicense()
		{
			if (MessageBox.Show("Do you want to reprogram the dongle ? ", "Dongle Upgrade",
				    MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
				return;

			// A cancelled or empty selection returns before anything is copied.
			string openFilePath = FileHelpers.GetOpenFileName("AUTHORIZE.DAT files (*.dat)|*.dat;", "Select Dongle Upgrade File", "");
			if (string.IsNullOrWhiteSpace(openFilePath))
				return;

			try
			{
				string tempDirectory = GetTemporaryDirectory();
				
				var assemblyDirectory = AppDomain.CurrentDomain.BaseDirectory;
				var tempUpdateToolFileName = Path.GetFileName(RemoteUpdateToolRelativePath);
				var tempUpdateToolPath = Path.Combine(tempDirectory, tempUpdateToolFileName);

				// The update tool is copied into the temporary directory, so it runs from there
				// next to the selected file.
				File.Copy(Path.Combine(assemblyDirectory, RemoteUpdateToolRelativePath), tempUpdateToolPath);
				
				// The inner Combine already returns an absolute path, so the outer Combine returns
				// it unchanged. The file is saved as AUTHORIZE.DAT beside the copied tool.
				File.Copy(openFilePath, Path.Combine(tempDirectory, Path.Combine(tempDirectory, "AUTHORIZE.DAT")));

				Process process = new Process { StartInfo = { FileName = tempUpdateToolPath}};
				process.Start();
				// Blocks the caller until the tool exits, so the directory is deleted only after
				// the tool has finished with its files.
				process.WaitForExit();

				Directory.Delete(tempDirectory, true);
			}
			catch (Exception)
			{
				Trace.WriteLine("Error upgrading dongle");
			}
		}

		public bool CanManageLicense()
		{
			return ElleVo.Common.Security.IsAdministrator;
		}

		public void Dispose()
		{
			CleanupTimer(ref periodicTimer);
		}

		/// <summary>
		/// CompareExchange lets only the caller that swaps the field from this timer to null
		/// dispose it, so concurrent Dispose calls dispose the timer once.
		/// </summary>
		private static void CleanupTimer(ref Timer timer)
		{
			var existingTimer = timer;
			if (existingTimer != null && ReferenceEquals(Interlocked.CompareExchange(ref timer, null, existingTimer), existingTimer))
			{
				existingTimer.Dispose();
			}
		}
	}
}
