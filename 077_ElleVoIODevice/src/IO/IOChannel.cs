/*
 * Base for configurable channels. It rebuilds the right channel type from saved XML and declares
 * what each channel must supply: XML, start and stop, names, a stream and a view model. It also
 * raises OpenStateChanged through the WPF dispatcher. Create checks the parent element for each
 * known child tag in a fixed order and hands the parent to the matching type's CreateFromXml.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.IO.ViewModels;
using System.Runtime.Serialization;
using System.Windows;
using ElleVo.Common.Extensions;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// KnownType with a method name makes the data contract serializer call KnownTypes to learn
    /// which concrete channel classes may appear behind an IOChannel reference.
    /// </summary>
    [KnownType("KnownTypes")]
    public abstract class IOChannel : BindableObject
    {
        private static Type [] KnownTypes ()
        {
            return new [] 
            {
                typeof(SerialIOChannel),
                typeof(UdpIOChannel),                
                typeof(TcpClientIOChannel), 
                typeof(TcpClientIOChannel),   
                typeof(TcpServerIOChannel), 
                typeof(FileIOChannel),
                typeof(WebSocketClientIOChannel)
            };
        }

        /// <summary>
        /// The first tag found wins, so an element holding both the serial and the file tag becomes
        /// a serial channel. A remote serial port tag, or no known tag at all, throws
        /// InvalidOperationException.
        /// </summary>
        public static IOChannel Create(XElement xEl)
        {
            if (xEl.Element(SerialIOChannel.ElementName) != null)
                return SerialIOChannel.CreateFromXml(xEl);
            if (xEl.Element(UdpIOChannel.ElementName) != null)
                return UdpIOChannel.CreateFromXml( xEl ); 
            if (xEl.Element(TcpClientIOChannel.ElementName) != null)
                return TcpClientIOChannel.CreateFromXml(xEl);
            if (xEl.Element(RemoteSerialPortIOChannel.ElementName) != null)
                throw new InvalidOperationException("Remote Serial Port no longer supported" );
            if (xEl.Element(TcpServerIOChannel.ElementName) != null)
                return TcpServerIOChannel.CreateFromXml(xEl);
            if (xEl.Element(FileIOChannel.ElementName) != null)
                return FileIOChannel.CreateFromXml(xEl);
            if (xEl.Element(WebSocketClientIOChannel.ElementName) != null)
                return WebSocketClientIOChannel.CreateFromXml(xEl);
            throw new InvalidOperationException("Supported IO configuration not found" );
        }

        /// <summary>
        /// Backing field for the ViewModel property of subclasses such as FileIOChannel.
        /// </summary>
        protected IOChannelViewModel viewModel;

        public abstract XElement ToXml();
        public abstract void Start();
        public abstract void Stop();
        public abstract string TypeName { get; }
        public abstract string ConfigString { get; }
        public abstract StreamResource StreamResource { get; }
        public abstract IOChannelViewModel ViewModel { get; protected set; }

        /// <summary>
        /// Channels that don't override this report closed.
        /// </summary>
        public virtual bool IsOpen
        {
            get { return false; }
        }

        public event EventHandler<EventArgs> OpenStateChanged;

        /// <summary>
        /// Does nothing when there are no subscribers; otherwise the captured handler is passed on
        /// for dispatch.
        /// </summary>
        protected void NotfiyOpenStateChanged()
        {
            EventHandler<EventArgs> handler = OpenStateChanged;
            if (handler != null) 
                DispatchOpenStateChanged(handler);
        }

        /// <summary>
        /// Kept apart so that raising with no subscribers never touches the WPF application (a
        /// channel then also runs where WPF is absent).
        /// </summary>
        private void DispatchOpenStateChanged(EventHandler<EventArgs> handler)
        {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    // An exception thrown by a subscriber is swallowed here, so it does not escape
                    // the dispatcher callback.
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch
                    {
                    }
                });
        }
    }
}
