using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using Infragistics;
using Infragistics.Controls;
using Infragistics.Controls.Charts;
using Microsoft.Win32;
using Infragistics.Windows.Reporting;

namespace ElleVo.Common.Charts.ViewModels
{
	public class MultiSeriesViewModel : BindableObject
	{
        public MultiSeriesViewModel()
        {
            seriesSource = new ObservableCollection<SeriesViewModel>();
            valueOverlaySource = new ObservableCollection<ValueOverlayViewModel>();
            showLegend = true;
            showCrossHair = false;
            autoColor = true;
            ForegroundBrush = Brushes.LightGray;
            LabelFontSize = 14;
            EditCommandVisibility = Visibility.Collapsed;
        }

        private ObservableCollection<SeriesViewModel> seriesSource;
        private ObservableCollection<ValueOverlayViewModel> valueOverlaySource;
        private string title;
        private bool showLegend;
        private DockEdge legendEdge;
        private bool showCrossHair;
        private bool autoColor;
        private SolidColorBrush foregroundBrush;
        private double labelFontSize;

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        public bool ShowLegend
        {
            get { return showLegend; }
            set
            {
                showLegend = value;
                NotifyOfPropertyChange(nameof(ShowLegend));
            }
        }

        public IEnumerable<DockEdge> AvailableEdges => Enum.GetValues(typeof(DockEdge)).Cast<DockEdge>();

        public DockEdge LegendEdge
        {
            get { return legendEdge; }
            set
            {
                legendEdge = value;
                NotifyOfPropertyChange(nameof(LegendEdge));
            }
        }
        public void SetDockEdgeByName(string name)
        {
            if (Enum.TryParse(name, out DockEdge edge))
                LegendEdge = edge;
        }

        public bool ShowCrossHair
        {
            get { return showCrossHair; }
            set
            {
                showCrossHair = value;
                NotifyOfPropertyChange(nameof(ShowCrossHair));
            }
        }

        public bool AutoColor
        {
            get { return autoColor; }
            set
            {
                autoColor = value;
                NotifyOfPropertyChange(nameof(AutoColor));
            }
        }

        public ObservableCollection<SeriesViewModel> SeriesSource
        {
            get { return seriesSource; }
            set
            {
                if (seriesSource != value)
                {
                    seriesSource = value;
                    NotifyOfPropertyChange(nameof(SeriesSource));
                }
            }
        }

        public ObservableCollection<ValueOverlayViewModel> ValueOverlaySource
        {
            get { return valueOverlaySource; }
            set
            {
                if (valueOverlaySource != value)
                {
                    valueOverlaySource = value;
                    NotifyOfPropertyChange(nameof(ValueOverlaySource));
                }
            }
        }

        internal FrameworkElement LayoutRoot { get; set; }

        internal XamDataChart XamDataChart { get; set; }

        public SolidColorBrush ForegroundBrush
        {
            get { return foregroundBrush; }
            set
            {
                foregroundBrush = value;
                NotifyOfPropertyChange(nameof(ForegroundBrush));
            }
        }

        public double LabelFontSize
        {
            get { return labelFontSize; }
            set
            {
                labelFontSize = value;
                NotifyOfPropertyChange(nameof(LabelFontSize));
            }
        }

        public ICommand EditCommand { get; private set; }

        public Visibility EditCommandVisibility { get; set; }

        private void Edit()
        {
            OnEdit();
        }

        protected virtual void OnEdit()
        {
        }

        private ICommand printCommand;

		public ICommand PrintCommand => printCommand ?? (printCommand = new RelayCommand(param => Print()));

        private void Print()
        {
            OnPrint();
        }

        protected virtual void OnPrint()
        {
            using (new PrepareXamDataChartForPrinting(XamDataChart))
            {
                var report = new Report();
                report.ReportSettings.HorizontalPaginationMode = HorizontalPaginationMode.Mosaic;

                var section1 = new EmbeddedVisualReportSection(LayoutRoot);
                report.Sections.Add(section1);

                report.Print(true, false);
            }
        }


        private ICommand saveCommand;

        public ICommand SaveCommand => saveCommand ?? (saveCommand = new RelayCommand(param => Save()));

        private void Save()
        {
            OnSave();
        }

        private static Type GetCollectionType(IEnumerable collection)
        {
            var type = collection.GetType();
            if(type.IsGenericType)
            {
                var genericTypes = type.GetGenericArguments();
                if (genericTypes.Length == 1)
                    return genericTypes[0];
                else
                    return type.GetInterfaces()
                        .Where(t => t.IsGenericType)
                        .Where(t => t.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                        .SingleOrDefault().GetGenericArguments()[0];
            }
            else if(collection.GetType().IsArray)
            {
                return type.GetElementType();
            }
            return null;
        }

        protected virtual void OnSave()
        {
#if (!PORT_DESKTOP)
            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = "Save Data",
                DefaultExt = ".csv",
                Filter = "CSV (*.csv)|*.csv|Image (*.png,*.jpg)|*.png;*.jpg"
            };

            bool? showFile = null;
            List<string> saved = new List<string>();

            if (dialog.ShowDialog() != true)
                return;

            try
            {
                switch (Path.GetExtension(dialog.FileName).ToLower().ToLower())
                {
                    case ".png":
                        SavePng(dialog.FileName);
                        saved.Add(dialog.FileName);
                        break;
                    case ".jpg":
                        SaveJpeg(dialog.FileName);
                        saved.Add(dialog.FileName);
                        break;
                    case ".csv":
                        saved.AddRange(SaveCsv(dialog.FileName));
                        break;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            foreach (var file in saved)
            {
                if (showFile == null)
                {
                    showFile = MessageBox.Show("Open file in default viewer?", "Open", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                }
                if (showFile==true)
                {
                    Process.Start(file);
                }
            }
#endif
        }

        private class PropertyValueFormatter : IValueFormatter
        {
            private readonly IValueFormatter internalFormatter;

            public static PropertyValueFormatter Create(IEnumerable collection, string propName)
            {
                var collectionType = GetCollectionType(collection);
                var split = propName.Split('.');
                PropertyInfo prop = collectionType.GetProperty(split[0]);
                if (prop != null)
                {
                    return new PropertyValueFormatter(prop);
                }
                return null;
            }

            private PropertyValueFormatter(PropertyInfo propertyInfo)
            {
                if (propertyInfo.PropertyType == typeof(TimeSpan))
                {
                    internalFormatter = new TimeSpanValueFormatter(propertyInfo);
                }
                else if(propertyInfo.PropertyType == typeof(DateTime))
                {
                    internalFormatter = new DateTimeValueFormatter(propertyInfo);
                }
                else
                {
                    internalFormatter = new DefaultValueFormatter(propertyInfo);
                }
            }

            public string GetValueAsString(object item)
            {
                return internalFormatter.GetValueAsString(item);
            }
        }

        private class DefaultValueFormatter : IValueFormatter
        {
            private readonly PropertyInfo propertyInfo;
            public DefaultValueFormatter(PropertyInfo propertyInfo)
            {
                this.propertyInfo = propertyInfo;
            }

            public string GetValueAsString(object item)
            {
                return propertyInfo.GetValue(item)?.ToString();
            }
        }

        private class TimeSpanValueFormatter : IValueFormatter
        {
            private readonly PropertyInfo propertyInfo;
            public TimeSpanValueFormatter(PropertyInfo propertyInfo)
            {
                if (propertyInfo.PropertyType != typeof(TimeSpan)) throw new ArgumentException();
                this.propertyInfo = propertyInfo;
            }

            public string GetValueAsString(object item)
            {
                return ((TimeSpan)propertyInfo.GetValue(item)).ToUserString();
            }
        }

        private class DateTimeValueFormatter : IValueFormatter
        {
            private readonly PropertyInfo propertyInfo;
            public DateTimeValueFormatter(PropertyInfo propertyInfo)
            {
                if (propertyInfo.PropertyType != typeof(DateTime)) throw new ArgumentException();
                this.propertyInfo = propertyInfo;
            }

            public string GetValueAsString(object item)
            {
                return ((DateTime)propertyInfo.GetValue(item)).ToUserString();
            }
        }

        private interface IValueFormatter
        {
            string GetValueAsString(object item);
        }

        public void SavePng(string fileName)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(GetLayoutRootTargetBitMap()));
            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        public void SaveJpeg(string fileName)
        {
            RenderTargetBitmap bm = GetLayoutRootTargetBitMap();
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bm));
            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        public List<string> SaveCsv(string fileName)
        {
            var files = new List<string>();
            foreach (var series in SeriesSource)
            {
                var xValues = PropertyValueFormatter.Create(series.Source, series.XPath);
                var yValues = PropertyValueFormatter.Create(series.Source, series.YPath);
                if (xValues == null || yValues == null)
                {
                    MessageBox.Show("Data is invalid");
                    continue;
                }
                string name = Path.GetFileNameWithoutExtension(fileName) + "_" + series.SeriesTitle;
                string seriesFileName = Path.Combine(Path.GetDirectoryName(fileName), Path.ChangeExtension(name, Path.GetExtension(fileName)).MakeValidFileName('_'));
                using (var writer = new StreamWriter(seriesFileName))
                {
                    writer.WriteLine(series.XAxisTitle + ", " + series.YAxisTitle);
                    foreach (var item in series.Source)
                    {
                        writer.WriteLine(xValues.GetValueAsString(item) + ", " + yValues.GetValueAsString(item));
                    }
                }
                files.Add(seriesFileName);
            }
            return files;
        }

        private ICommand copyCommand;

        public ICommand CopyCommand => copyCommand ?? (copyCommand = new RelayCommand(param => Copy()));

        private void Copy()
        {
            OnCopy();
        }

        protected virtual void OnCopy()
        {
            Clipboard.SetImage(GetLayoutRootTargetBitMap());
        }

        private RenderTargetBitmap GetLayoutRootTargetBitMap()
        {
            int width = (int)LayoutRoot.ActualWidth;
            int height = (int)LayoutRoot.ActualHeight;

            using (new PrepareXamDataChartForPrinting(XamDataChart))
            {
                var bm = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                bm.Render(LayoutRoot);
                return bm;
            }
        }

        private void UpdateAutoBrushes()
        {
            if (!autoColor) return;
            int count = seriesSource.Count;
            for (int i = 0; i < count; i++)
            {
                var brush = new SolidColorBrush(ColorHelpers.Rainbow(count, i));
                seriesSource[i].Brush = brush;
                if (seriesSource[i].MarkerOutline == null)
                    seriesSource[i].MarkerOutline = brush;
                if (seriesSource[i].MarkerBrush == null)
                    seriesSource[i].MarkerBrush = brush;
            }
        }

        public void AddSeries(SeriesViewModel value)
        {
            seriesSource.Add(value);
            UpdateAutoBrushes();
        }

        public void RemoveSeries(SeriesViewModel value)
        {
            seriesSource.Remove(value);
            UpdateAutoBrushes();
        }

        public void ClearSeries()
        {
            seriesSource.Clear();
        }

        public void AddValueOverlay(ValueOverlayViewModel value)
        {
            valueOverlaySource.Add(value);
        }

        public void RemoveValueOverlay(ValueOverlayViewModel value)
        {
            valueOverlaySource.Remove(value);
        }

        public void ClearValueOverlays()
        {
            valueOverlaySource.Clear();
        }

        public MultiSeriesViewModel WithEditCommand(ICommand command)
        {
            EditCommand = command;
            EditCommandVisibility = Visibility.Visible;
            return this;
        }

        public MultiSeriesViewModel WithSaveCommand(ICommand command)
        {
            saveCommand = command;
            return this;
        }

        public MultiSeriesViewModel WithPrintCommand(ICommand command)
        {
            printCommand = command;
            return this;
        }

        public MultiSeriesViewModel WithCopyCommand(ICommand command)
        {
            copyCommand = command;
            return this;
        }

    }
}
