/*
 * Exposes a FileIOStrategy as an IOChannel, so a file output can be configured, saved to and
 * loaded from XML, and started or stopped like any other channel. Start, Stop, IsOpen and
 * ConfigString forward to the strategy. Replacing the strategy also rebuilds the stream adapter
 * and view model bound to it.
 */
using System.Xml.Linq;
using ElleVo.IODevice.IO.ViewModels;

namespace ElleVo.IODevice.IO
{
    public class FileIOChannel : IOChannel
    {
        public static readonly string ElementName = "File";

        private FileIOStrategy fileIOStrategy;
        private FileAdapter fileAdapter;

        public FileIOChannel()
        {
            FileIOStrategy = new FileIOStrategy();
        }

        public FileIOChannel(FileIOStrategy fileIOStrategy)
        {
            FileIOStrategy = fileIOStrategy;
        }

        public override XElement ToXml()
        {
            return FileIOStrategy.ToXElement( ElementName );
        }

        public static IOChannel CreateFromXml(XElement xElement)
        {
            XElement element = xElement.Element(ElementName);
            // Receives the parent element and looks for its File child. Without that child it
            // falls back to a default strategy, which is disabled and named Output.txt.
            return element != null ? new FileIOChannel(new FileIOStrategy(element)) : new FileIOChannel();
        }

        public override void Start()
        {
            FileIOStrategy.Start();
        }

        public override void Stop()
        {
            FileIOStrategy.Stop();
        }

        public override string TypeName
        {
            get { return "File"; }
        }

        public override IOChannelViewModel ViewModel
        {
            // Raises PropertyChanged only when a different view model is set.
            protected set
            {
                if ( viewModel != value )
                {
                    viewModel = value;
                    OnPropertyChanged( "ViewModel" );
                }
            }
            get { return viewModel; }
        }

        public override string ConfigString
        {
            get { return fileIOStrategy.FileControl.GetConfigString(); }
        }

        public override bool IsOpen
        {
            get { return fileIOStrategy.IsOpen(); }
        }

        public FileIOStrategy FileIOStrategy
        {
            get { return fileIOStrategy; }
            // Reassigning the same strategy does nothing. Otherwise the adapter and view model are
            // recreated, so StreamResource and ViewModel follow the new strategy.
            protected set
            {
                if (value != fileIOStrategy)
                {
                    fileIOStrategy = value;
                    fileAdapter = new FileAdapter(fileIOStrategy);
                    ViewModel = new FileIOStrategyViewModel(fileIOStrategy);
                }
            }
        }

        public override StreamResource StreamResource
        {
            get { return fileAdapter; }
        }
    }
}
