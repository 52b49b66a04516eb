/*
 * Coordinates one 6G transceiver for the application. It keeps the chosen transceiver and CIS
 * setting across save and load, and it initializes the transceiver after a license check. It also
 * forwards requests to the transceiver with a shared cancellation source and a progress reporter.
 * FromXElement only stores the saved XML. OnLoaded then applies it, resolving the transceiver by
 * Id from ControlServiceLocator, so the saved choice takes effect only once OnLoaded runs. The
 * cancellation source is shared between initialization and requests, and replacing it disposes the
 * old one and raises CancellationTokenSourceChanged.
 */
using Caliburn.Micro;
using ElleVo.Acoustics.IO.G6Transceiver;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Configuration.License;
using ElleVo.IODevice;
using ElleVo.Framework;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    public class G6TransceiverController : IG6TransceiverController
    {
        IG6TransceiverControl transceiver;
        CIS cis;
        /// <summary>
        /// Saved configuration held until OnLoaded applies it. It is null once applied or if
        /// nothing was loaded.
        /// </summary>
        XElement configElement;
        CancellationTokenSource cts;
        Progress<CommandProgress> progress;

        public G6TransceiverController()
        {
            // Progress<T> captures the synchronization context of the thread that runs this
            // constructor, so progress reports are posted there.
            progress = new Progress<CommandProgress>(ReportProgress);
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);

            // The Transceiver element is written only when a transceiver is selected. CIS is
            // always written.
            if (transceiver != null)
                element.Add(new XElement("Transceiver", transceiver.Id));

            element.Add(new XElement("CIS", CommonInterrogationSignal));

            return element;
        }

        /// <summary>
        /// Deferred: the element is only stored here, because the transceivers it refers to are
        /// looked up through ControlServiceLocator in OnLoaded.
        /// </summary>
        public void FromXElement(XElement element)
        {
            configElement = element;
        }

        void FromXElement()
        {
            if (configElement == null)
                return;

            // A missing Transceiver element gives a null Guid? and leaves the current transceiver
            // unchanged. An Id that matches no registered service sets Transceiver to null.
            var transceiverId = (Guid?)configElement.Element("Transceiver");
            if (transceiverId.HasValue)
            {
                Transceiver = ControlServiceLocator.Instance.
                    GetServices<IG6TransceiverControl>().
                    FirstOrDefault(t => t.Id == transceiverId.Value);
            }

            CommonInterrogationSignal = configElement.GetElementValue<CIS>("CIS");

            // Cleared so that a later OnLoaded does not apply the same saved state again.
            configElement = null;
        }

        public IG6TransceiverControl Transceiver
        {
            get { return transceiver; }
            set
            {
                // Assigning the same instance again does nothing, so it neither re-subscribes nor
                // re-initializes.
                if (transceiver != value)
                {
                    // The handler is detached from the old transceiver so its connection changes
                    // no longer trigger re-initialization here.
                    if (transceiver != null)
                        transceiver.IOConnectedStateChanged -= OnIOConnectedStateChanged;

                    transceiver = value;

                    if (transceiver != null)
                    {
                        // Initialization starts before the handler is attached.
                        // InitializeTransceiver is async void, so this call returns at its first
                        // await.
                        InitializeTransceiver();
                        transceiver.IOConnectedStateChanged += OnIOConnectedStateChanged;
                    }
                }
            }
        }

        public ConfigurationStatus6G ConfigurationStatus => transceiver?.ConfigurationStatus;

        void OnIOConnectedStateChanged(object sender, EventArgs e)
        {
            // Re-initializes only when the connection is now open. Events that report a disconnect
            // are ignored.
            if (IsCommsOpen)
                InitializeTransceiver();
        }

        /// <summary>
        /// async void: exceptions are caught here so none escape the method.
        /// </summary>
        public async void InitializeTransceiver()
        {
            try
            {
                var config = IoC.Get<IAppConfiguration>();

                // The license check comes first, so an unlicensed feature never reaches the
                // transceiver and instead lands in the UnauthorizedAccessException handler.
                if (!config.AppFeatures.HasIxmebex6G)
                    throw new UnauthorizedAccessException("Your license does not support the 6G transceiver. Please contact support for a license");
                // Passes the current shared cancellation source, which may still be null if no
                // request has created one yet.
                await transceiver.InitializeTransceiver(progress, cts);
            }
            catch (UnauthorizedAccessException exc)
            {
                // Just disable the 6G for the demo
                transceiver.IsInitialized = false;
                // Only show the message if GUI is loaded
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded)
                    ElleVo.Framework.MessageBox.Show(exc.Message, "Demo", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Warning);
            }
            catch (Exception exc)
            {
                // Only show the message if GUI is loaded
                if (Application.Current?.MainWindow != null && Application.Current.MainWindow.IsLoaded)
                    ElleVo.Framework.MessageBox.Show(exc.Message, "6G Transceiver", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Warning);
            }
        }

        public CIS CommonInterrogationSignal
        {
            get { return cis; }
            set { cis = value; }
        }

        public bool IsCommsOpen => transceiver?.IsCommsOpen == true;

        public CancellationTokenSource CancellationTokenSource
        {
            get { return cts; }
            // Setting a different source disposes the previous one, so tokens handed out earlier
            // belong to a disposed source.
            set
            {
                if (cts != value)
                {
                    if (cts != null)
                        cts.Dispose();

                    cts = value;
                    NotifyCancellationTokenSourceChanged(cts);
                }
            }
        }

        public void Load()
        {

        }

        public void OnLoaded()
        {
            FromXElement();

            // Runs after FromXElement, so the saved transceiver takes priority. The first
            // registered transceiver is used only when nothing was restored or the restored Id
            // found no match.
            if (transceiver == null)
                Transceiver = ControlServiceLocator.Instance.
                    GetServices<IG6TransceiverControl>().FirstOrDefault();
        }

        public void Unload()
        {

        }

        public void OnUnloaded()
        {

        }

        public event EventHandler<EventArgs> Changed;

        public void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs<CancellationTokenSource>> CancellationTokenSourceChanged;

        public void NotifyCancellationTokenSourceChanged(CancellationTokenSource item)
        {
            CancellationTokenSourceChanged?.Invoke(this, new EventArgs<CancellationTokenSource>(item));
        }

        public event EventHandler<EventArgs<CommandProgress>> OnProgress;

        public void NotifyOnProgress(CommandProgress item)
        {
            OnProgress?.Invoke(this, new EventArgs<CommandProgress>(item));
        }

        public void SendRequest(G6TransceiverRequest request)
        {
            if (transceiver == null)
                throw new InvalidOperationException();

            transceiver.SendRequest(request);
        }

        public async Task SendRequestAsync(G6TransceiverRequest request)
        {
            if (transceiver == null)
                throw new InvalidOperationException();

            // Reuses the shared source across requests until it is cancelled or cleared, then
            // creates a fresh one.
            if (CancellationTokenSource == null || CancellationTokenSource.IsCancellationRequested)
                CancellationTokenSource = new CancellationTokenSource();

            // The token and the progress reporter are attached to the request itself, so the
            // transceiver sees the same cancellation and progress as the other calls.
            request.CancellationToken = cts.Token;
            request.Progress = progress;
            try
            {
                await transceiver.SendRequestAsync(request);
            }
            catch (OperationCanceledException)
            {
                // Clearing the property disposes the cancelled source and raises
                // CancellationTokenSourceChanged with null. The next request then starts with a
                // new source.
                if (CancellationTokenSource != null)
                    CancellationTokenSource = null;

                throw;
            }
        }

        /// <summary>
        /// Any exception from an OnProgress subscriber is swallowed so that it cannot disturb the
        /// operation being reported.
        /// </summary>
        void ReportProgress(CommandProgress progress)
        {
            // Don't let the progress handler halt the operation
            try
            {
                NotifyOnProgress(progress);
            }
            catch
            {
            }
        }

        /// <summary>
        /// With no transceiver, only the addition is returned. Otherwise, for example, a 5 s
        /// transceiver timeout plus a 2 s addition gives 7 s.
        /// </summary>
        public TimeSpan GetTransceiverCommandTimeOut(TimeSpan addition)
        {
            if (transceiver == null)
                return addition;

            return transceiver.TransceiverCommandTimeout() + addition;
        }

        public void Dispose()
        {
        }
    }
}
