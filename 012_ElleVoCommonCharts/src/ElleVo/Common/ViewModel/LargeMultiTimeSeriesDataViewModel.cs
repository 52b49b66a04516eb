/*
 * Exposes up to sixteen time series to a data-bound chart view, one fixed-numbered slot per
 * series: slot 0 uses the unsuffixed names, and slot N uses names with N in them. The constructor
 * fills the slots in order from a list. It then gives each slot a default brush and turns on the
 * axes, the legend and every series flag. Each slot's SeriesData, HasSeriesData, HasSeries and
 * SeriesName getters are computed on every read from the stored series and its ShowSeries flag.
 * They hold no cached state. Setters pass property names to OnPropertyChanged from BindableObject
 * so bindings can refresh.
 */
using System.Collections.Generic;
using ElleVo.Common;
using System.Windows.Media;

namespace ElleVo.Common.ViewModel
{
    /// <summary>
    /// The sixteen slots are separate named properties rather than a collection, so a view binds to
    /// each one by name. Adding a seventeenth series means adding another field, constructor guard,
    /// brush, flag and the full set of properties.
    /// </summary>
    public class LargeMultiTimeSeriesDataViewModel
        : BindableObject
    {
        /// <summary>
        /// Slot 0 holds items[0], and timeSeriesDataN holds items[N]. A slot stays null when the
        /// constructor's list has no entry at that index, and every getter for the slot reports "no
        /// data" in that case.
        /// </summary>
        TimeSeriesData timeSeriesData;
        TimeSeriesData timeSeriesData1;
        TimeSeriesData timeSeriesData2;
        TimeSeriesData timeSeriesData3;
        TimeSeriesData timeSeriesData4;
        TimeSeriesData timeSeriesData5;
        TimeSeriesData timeSeriesData6;
        TimeSeriesData timeSeriesData7;
        TimeSeriesData timeSeriesData8;
        TimeSeriesData timeSeriesData9;
        TimeSeriesData timeSeriesData10;
        TimeSeriesData timeSeriesData11;
        TimeSeriesData timeSeriesData12;
        TimeSeriesData timeSeriesData13;
        TimeSeriesData timeSeriesData14;
        TimeSeriesData timeSeriesData15;

        /// <summary>
        /// Each slot has a visibility flag and a brush. The constructor sets both, so a view sees
        /// true and a brush for every slot, including slots with no series.
        /// </summary>
        bool showSeries;
        Brush seriesBrush;

        bool showSeries1;
        Brush series1Brush;

        bool showSeries2;
        Brush series2Brush;

        bool showSeries3;
        Brush series3Brush;

        bool showSeries4;
        Brush series4Brush;

        bool showSeries5;
        Brush series5Brush;

        bool showSeries6;
        Brush series6Brush;

        bool showSeries7;
        Brush series7Brush;

        bool showSeries8;
        Brush series8Brush;

        bool showSeries9;
        Brush series9Brush;

        bool showSeries10;
        Brush series10Brush;

        bool showSeries11;
        Brush series11Brush;

        bool showSeries12;
        Brush series12Brush;

        bool showSeries13;
        Brush series13Brush;

        bool showSeries14;
        Brush series14Brush;

        bool showSeries15;
        Brush series15Brush;

        /// <summary>
        /// items must not be null, because reading items.Count on a null list throws
        /// NullReferenceException before any slot is set. An empty list is accepted and leaves all
        /// sixteen series slots null.
        /// </summary>
        public LargeMultiTimeSeriesDataViewModel(IList<TimeSeriesData> items)
        {
            // Each guard checks the count before indexing so a short list never raises
            // ArgumentOutOfRangeException. For example, with Count 3 the guards for indexes 0, 1
            // and 2 pass and all later guards fail, so timeSeriesData3 through timeSeriesData15
            // stay null.
            if (items.Count > 0)
            {
                timeSeriesData = items[0];
            }
            if (items.Count > 1)
            {
                timeSeriesData1 = items[1];
            }
            if (items.Count > 2)
            {
                timeSeriesData2 = items[2];
            }
            if (items.Count > 3)
            {
                timeSeriesData3 = items[3];
            }
            if (items.Count > 4)
            {
                timeSeriesData4 = items[4];
            }
            if (items.Count > 5)
            {
                timeSeriesData5 = items[5];
            }
            if (items.Count > 6)
            {
                timeSeriesData6 = items[6];
            }
            if (items.Count > 7)
            {
                timeSeriesData7 = items[7];
            }
            if (items.Count > 8)
            {
                timeSeriesData8 = items[8];
            }
            if (items.Count > 9)
            {
                timeSeriesData9 = items[9];
            }
            if (items.Count > 10)
            {
                timeSeriesData10 = items[10];
            }
            if (items.Count > 11)
            {
                timeSeriesData11 = items[11];
            }
            if (items.Count > 12)
            {
                timeSeriesData12 = items[12];
            }
            if (items.Count > 13)
            {
                timeSeriesData13 = items[13];
            }
            if (items.Count > 14)
            {
                timeSeriesData14 = items[14];
            }
            // This is the last guard. Entries at index 16 and above are never read, so a list of
            // 20 series shows only its first 16.
            if (items.Count > 15)
            {
                timeSeriesData15 = items[15];
            }
            // Brushes are assigned through the properties, so each assignment also passes the
            // brush's property name to OnPropertyChanged. Slots with no series still get a brush.
            this.SeriesBrush = Brushes.Cyan;
            this.Series1Brush = Brushes.Blue;
            this.Series2Brush = Brushes.LightGreen;
            this.Series3Brush = Brushes.Green;
            this.Series4Brush = Brushes.BlueViolet;
            this.Series5Brush = Brushes.Purple;
            // Slot 6 gets the same LightGreen as slot 2, and slot 7 the same Green as slot 3. A
            // view that colors by these brushes draws those pairs alike until a caller sets a
            // different brush.
            this.Series6Brush = Brushes.LightGreen;
            this.Series7Brush = Brushes.Green;
            this.Series8Brush = Brushes.LightSalmon;
            this.Series9Brush = Brushes.Orange;
            this.Series10Brush = Brushes.White;
            this.Series11Brush = Brushes.Gray;
            this.Series12Brush = Brushes.MediumSeaGreen;
            this.Series13Brush = Brushes.Olive;
            this.Series14Brush = Brushes.Tomato;
            this.Series15Brush = Brushes.Red;

            // The two axis properties are auto-properties with no notification. They are set here,
            // before any view can read them, and later changes to them are not announced.
            this.IsXAxesVisible = true;
            this.IsYAxesVisible = true;
            this.ShowLegend = true;

            // Every flag starts true, even for empty slots. Visibility therefore depends only on
            // whether the slot has data: with three input series, HasSeries0 through HasSeries2
            // are true and HasSeries3 through HasSeries15 are false.
            this.ShowSeries = true;

            this.ShowSeries1 = true;

            this.ShowSeries2 = true;

            this.ShowSeries3 = true;

            this.ShowSeries4 = true;

            this.ShowSeries5 = true;

            this.ShowSeries6 = true;

            this.ShowSeries7 = true;

            this.ShowSeries8 = true;

            this.ShowSeries9 = true;

            this.ShowSeries10 = true;

            this.ShowSeries11 = true;

            this.ShowSeries12 = true;

            this.ShowSeries13 = true;

            this.ShowSeries14 = true;

            this.ShowSeries15 = true;
        }

        /// <summary>
        /// Returns the points of slot 0, or null when the slot is empty. The value is read again on
        /// every access, so it reflects whatever the stored series currently exposes.
        /// </summary>
        public IEnumerable<TimeSeriesItem> SeriesData
        {
            get
            {
                if (timeSeriesData == null)
                {
                    return null;
                }
                // The slot is typed as TimeSeriesData but cast to SimpleTimeSeriesData here. A
                // slot holding any other TimeSeriesData type throws InvalidCastException when this
                // getter is read, and so does every getter built on it.
                return ((SimpleTimeSeriesData)timeSeriesData).SeriesData;
            }
        }

        /// <summary>
        /// Reads slot 1, which was filled from items[1], the second list entry. It follows the same
        /// null check and cast as the slot 0 getter.
        /// </summary>
        public IEnumerable<TimeSeriesItem> SeriesData1
        {
            get
            {
                if (timeSeriesData1 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData1).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData2
        {
            get
            {
                if (timeSeriesData2 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData2).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData3
        {
            get
            {
                if (timeSeriesData3 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData3).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData4
        {
            get
            {
                if (timeSeriesData4 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData4).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData5
        {
            get
            {
                if (timeSeriesData5 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData5).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData6
        {
            get
            {
                if (timeSeriesData6 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData6).SeriesData;
            }
        }

        /// <summary>
        /// Reads slot 7 (items[7]). The list needs at least eight entries for this to return points
        /// instead of null.
        /// </summary>
        public IEnumerable<TimeSeriesItem> SeriesData7
        {
            get
            {
                if (timeSeriesData7 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData7).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData8
        {
            get
            {
                if (timeSeriesData8 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData8).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData9
        {
            get
            {
                if (timeSeriesData9 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData9).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData10
        {
            get
            {
                if (timeSeriesData10 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData10).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData11
        {
            get
            {
                if (timeSeriesData11 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData11).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData12
        {
            get
            {
                if (timeSeriesData12 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData12).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData13
        {
            get
            {
                if (timeSeriesData13 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData13).SeriesData;
            }
        }

        public IEnumerable<TimeSeriesItem> SeriesData14
        {
            get
            {
                if (timeSeriesData14 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData14).SeriesData;
            }
        }

        /// <summary>
        /// Reads slot 15 (items[15]). Only a list of sixteen or more entries fills this slot.
        /// </summary>
        public IEnumerable<TimeSeriesItem> SeriesData15
        {
            get
            {
                if (timeSeriesData15 == null)
                {
                    return null;
                }
                return ((SimpleTimeSeriesData)timeSeriesData15).SeriesData;
            }
        }

        /// <summary>
        /// True when the slot holds a series whose SeriesData is not null, whatever the ShowSeries
        /// flag says. A view can use it to offer a toggle even while the series is hidden.
        /// </summary>
        public bool HasSeriesData
        {
            get
            {
                return this.SeriesData != null;
            }
        }

        /// <summary>
        /// Combines data presence with the user's flag. Data but ShowSeries false gives false, and
        /// ShowSeries true on an empty slot also gives false. The null check runs first, so the
        /// cast in SeriesData runs on every read, even when the flag is off.
        /// </summary>
        public bool HasSeries
        {
            get
            {
                return SeriesData != null && ShowSeries;
            }
        }

        /// <summary>
        /// The getter returns the stored flag as is. It does not check for data; use HasSeries for
        /// that.
        /// </summary>
        public bool ShowSeries
        {
            get
            {
                return showSeries;
            }
            set
            {
                showSeries = value;
                // The only name passed here is HasSeries, the property the flag feeds into.
                // Bindings to ShowSeries or SeriesName are not notified by this setter.
                OnPropertyChanged("HasSeries");
            }
        }

        /// <summary>
        /// Gives null both for an empty slot and for a hidden series, so a legend bound to it shows
        /// no name for either case.
        /// </summary>
        public string SeriesName
        {
            get
            {
                if (!HasSeries)
                {
                    return null;
                }
                // This line runs only when HasSeries is true, which means timeSeriesData is not
                // null. The dereference here cannot hit a null slot.
                return this.timeSeriesData.SeriesName;
            }
        }

        /// <summary>
        /// The setter stores any value, including null, and notifies under its own name. That
        /// differs from the ShowSeries setters, which notify a different property.
        /// </summary>
        public Brush SeriesBrush
        {
            get
            {
                return seriesBrush;
            }
            set
            {
                seriesBrush = value;
                OnPropertyChanged("SeriesBrush");
            }
        }

        /// <summary>
        /// Slot 1 repeats the slot 0 pattern. HasSeriesData1 ignores the flag, HasSeries1 requires
        /// data and flag, and Series1Name relies on HasSeries1 before touching timeSeriesData1.
        /// </summary>
        public bool HasSeriesData1
        {
            get
            {
                return this.SeriesData1 != null;
            }
        }

        public bool HasSeries1
        {
            get
            {
                return SeriesData1 != null && ShowSeries1;
            }
        }

        public bool ShowSeries1
        {
            get
            {
                return showSeries1;
            }
            set
            {
                showSeries1 = value;
                // Turning ShowSeries1 off or on notifies HasSeries1 only. A view that needs
                // Series1Name refreshed must also rely on HasSeries1 changing.
                OnPropertyChanged("HasSeries1");
            }
        }

        public string Series1Name
        {
            get
            {
                if (!HasSeries1)
                {
                    return null;
                }
                // Reached only after HasSeries1 proves slot 1 holds data, so timeSeriesData1 is
                // not null here.
                return this.timeSeriesData1.SeriesName;
            }
        }

        public Brush Series1Brush
        {
            get
            {
                return series1Brush;
            }
            set
            {
                series1Brush = value;
                OnPropertyChanged("Series1Brush");
            }
        }

        public bool HasSeriesData2
        {
            get
            {
                return this.SeriesData2 != null;
            }
        }

        public bool HasSeries2
        {
            get
            {
                return SeriesData2 != null && ShowSeries2;
            }
        }

        public bool ShowSeries2
        {
            get
            {
                return showSeries2;
            }
            set
            {
                showSeries2 = value;
                OnPropertyChanged("HasSeries2");
            }
        }

        public string Series2Name
        {
            get
            {
                if (!HasSeries2)
                {
                    return null;
                }
                return this.timeSeriesData2.SeriesName;
            }
        }

        public Brush Series2Brush
        {
            get
            {
                return series2Brush;
            }
            set
            {
                series2Brush = value;
                OnPropertyChanged("Series2Brush");
            }
        }

        public bool HasSeriesData3
        {
            get
            {
                return this.SeriesData3 != null;
            }
        }

        public bool HasSeries3
        {
            get
            {
                return SeriesData3 != null && ShowSeries3;
            }
        }

        public bool ShowSeries3
        {
            get
            {
                return showSeries3;
            }
            set
            {
                showSeries3 = value;
                OnPropertyChanged("HasSeries3");
            }
        }

        public string Series3Name
        {
            get
            {
                if (!HasSeries3)
                {
                    return null;
                }
                return this.timeSeriesData3.SeriesName;
            }
        }

        public Brush Series3Brush
        {
            get
            {
                return series3Brush;
            }
            set
            {
                series3Brush = value;
                OnPropertyChanged("Series3Brush");
            }
        }

        public bool HasSeriesData4
        {
            get
            {
                return this.SeriesData4 != null;
            }
        }

        public bool HasSeries4
        {
            get
            {
                return SeriesData4 != null && ShowSeries4;
            }
        }

        public bool ShowSeries4
        {
            get
            {
                return showSeries4;
            }
            set
            {
                showSeries4 = value;
                OnPropertyChanged("HasSeries4");
            }
        }

        public string Series4Name
        {
            get
            {
                if (!HasSeries4)
                {
                    return null;
                }
                return this.timeSeriesData4.SeriesName;
            }
        }

        public Brush Series4Brush
        {
            get
            {
                return series4Brush;
            }
            set
            {
                series4Brush = value;
                OnPropertyChanged("Series4Brush");
            }
        }

        public bool HasSeriesData5
        {
            get
            {
                return this.SeriesData5 != null;
            }
        }

        public bool HasSeries5
        {
            get
            {
                return SeriesData5 != null && ShowSeries5;
            }
        }

        /// <summary>
        /// Slot 5's flag works like the others. For example, with six input series, setting
        /// ShowSeries5 to false makes HasSeries5 false and Series5Name null, while HasSeriesData5
        /// stays true.
        /// </summary>
        public bool ShowSeries5
        {
            get
            {
                return showSeries5;
            }
            set
            {
                showSeries5 = value;
                OnPropertyChanged("HasSeries5");
            }
        }

        public string Series5Name
        {
            get
            {
                if (!HasSeries5)
                {
                    return null;
                }
                return this.timeSeriesData5.SeriesName;
            }
        }

        public Brush Series5Brush
        {
            get
            {
                return series5Brush;
            }
            set
            {
                series5Brush = value;
                OnPropertyChanged("Series5Brush");
            }
        }

        public bool HasSeriesData6
        {
            get
            {
                return this.SeriesData6 != null;
            }
        }

        public bool HasSeries6
        {
            get
            {
                return SeriesData6 != null && ShowSeries6;
            }
        }

        public bool ShowSeries6
        {
            get
            {
                return showSeries6;
            }
            set
            {
                showSeries6 = value;
                OnPropertyChanged("HasSeries6");
            }
        }

        public string Series6Name
        {
            get
            {
                if (!HasSeries6)
                {
                    return null;
                }
                return this.timeSeriesData6.SeriesName;
            }
        }

        public Brush Series6Brush
        {
            get
            {
                return series6Brush;
            }
            set
            {
                series6Brush = value;
                OnPropertyChanged("Series6Brush");
            }
        }

        public bool HasSeriesData7
        {
            get
            {
                return this.SeriesData7 != null;
            }
        }

        public bool HasSeries7
        {
            get
            {
                return SeriesData7 != null && ShowSeries7;
            }
        }

        public bool ShowSeries7
        {
            get
            {
                return showSeries7;
            }
            set
            {
                showSeries7 = value;
                OnPropertyChanged("HasSeries7");
            }
        }

        public string Series7Name
        {
            get
            {
                if (!HasSeries7)
                {
                    return null;
                }
                return this.timeSeriesData7.SeriesName;
            }
        }

        public Brush Series7Brush
        {
            get
            {
                return series7Brush;
            }
            set
            {
                series7Brush = value;
                OnPropertyChanged("Series7Brush");
            }
        }

        public bool HasSeriesData8
        {
            get
            {
                return this.SeriesData8 != null;
            }
        }

        public bool HasSeries8
        {
            get
            {
                return SeriesData8 != null && ShowSeries8;
            }
        }

        public bool ShowSeries8
        {
            get
            {
                return showSeries8;
            }
            set
            {
                showSeries8 = value;
                OnPropertyChanged("HasSeries8");
            }
        }

        public string Series8Name
        {
            get
            {
                if (!HasSeries8)
                {
                    return null;
                }
                return this.timeSeriesData8.SeriesName;
            }
        }

        public Brush Series8Brush
        {
            get
            {
                return series8Brush;
            }
            set
            {
                series8Brush = value;
                OnPropertyChanged("Series8Brush");
            }
        }

        public bool HasSeriesData9
        {
            get
            {
                return this.SeriesData9 != null;
            }
        }

        public bool HasSeries9
        {
            get
            {
                return SeriesData9 != null && ShowSeries9;
            }
        }

        public bool ShowSeries9
        {
            get
            {
                return showSeries9;
            }
            set
            {
                showSeries9 = value;
                OnPropertyChanged("HasSeries9");
            }
        }

        public string Series9Name
        {
            get
            {
                if (!HasSeries9)
                {
                    return null;
                }
                return this.timeSeriesData9.SeriesName;
            }
        }

        public Brush Series9Brush
        {
            get
            {
                return series9Brush;
            }
            set
            {
                series9Brush = value;
                OnPropertyChanged("Series9Brush");
            }
        }

        public bool HasSeriesData10
        {
            get
            {
                return this.SeriesData10 != null;
            }
        }

        /// <summary>
        /// Slot 10 needs at least eleven input series. With ten or fewer, HasSeries10 is false even
        /// though the constructor set ShowSeries10 to true.
        /// </summary>
        public bool HasSeries10
        {
            get
            {
                return SeriesData10 != null && ShowSeries10;
            }
        }

        public bool ShowSeries10
        {
            get
            {
                return showSeries10;
            }
            set
            {
                showSeries10 = value;
                OnPropertyChanged("HasSeries10");
            }
        }

        public string Series10Name
        {
            get
            {
                if (!HasSeries10)
                {
                    return null;
                }
                return this.timeSeriesData10.SeriesName;
            }
        }

        public Brush Series10Brush
        {
            get
            {
                return series10Brush;
            }
            set
            {
                series10Brush = value;
                OnPropertyChanged("Series10Brush");
            }
        }

        public bool HasSeriesData11
        {
            get
            {
                return this.SeriesData11 != null;
            }
        }

        public bool HasSeries11
        {
            get
            {
                return SeriesData11 != null && ShowSeries11;
            }
        }

        public bool ShowSeries11
        {
            get
            {
                return showSeries11;
            }
            set
            {
                showSeries11 = value;
                OnPropertyChanged("HasSeries11");
            }
        }

        public string Series11Name
        {
            get
            {
                if (!HasSeries11)
                {
                    return null;
                }
                return this.timeSeriesData11.SeriesName;
            }
        }

        public Brush Series11Brush
        {
            get
            {
                return series11Brush;
            }
            set
            {
                series11Brush = value;
                OnPropertyChanged("Series11Brush");
            }
        }

        public bool HasSeriesData12
        {
            get
            {
                return this.SeriesData12 != null;
            }
        }

        public bool HasSeries12
        {
            get
            {
                return SeriesData12 != null && ShowSeries12;
            }
        }

        public bool ShowSeries12
        {
            get
            {
                return showSeries12;
            }
            set
            {
                showSeries12 = value;
                OnPropertyChanged("HasSeries12");
            }
        }

        public string Series12Name
        {
            get
            {
                if (!HasSeries12)
                {
                    return null;
                }
                return this.timeSeriesData12.SeriesName;
            }
        }

        public Brush Series12Brush
        {
            get
            {
                return series12Brush;
            }
            set
            {
                series12Brush = value;
                OnPropertyChanged("Series12Brush");
            }
        }

        public bool HasSeriesData13
        {
            get
            {
                return this.SeriesData13 != null;
            }
        }

        public bool HasSeries13
        {
            get
            {
                return SeriesData13 != null && ShowSeries13;
            }
        }

        public bool ShowSeries13
        {
            get
            {
                return showSeries13;
            }
            set
            {
                showSeries13 = value;
                OnPropertyChanged("HasSeries13");
            }
        }

        public string Series13Name
        {
            get
            {
                if (!HasSeries13)
                {
                    return null;
                }
                return this.timeSeriesData13.SeriesName;
            }
        }

        public Brush Series13Brush
        {
            get
            {
                return series13Brush;
            }
            set
            {
                series13Brush = value;
                OnPropertyChanged("Series13Brush");
            }
        }

        public bool HasSeriesData14
        {
            get
            {
                return this.SeriesData14 != null;
            }
        }

        public bool HasSeries14
        {
            get
            {
                return SeriesData14 != null && ShowSeries14;
            }
        }

        public bool ShowSeries14
        {
            get
            {
                return showSeries14;
            }
            set
            {
                showSeries14 = value;
                OnPropertyChanged("HasSeries14");
            }
        }

        public string Series14Name
        {
            get
            {
                if (!HasSeries14)
                {
                    return null;
                }
                return this.timeSeriesData14.SeriesName;
            }
        }

        public Brush Series14Brush
        {
            get
            {
                return series14Brush;
            }
            set
            {
                series14Brush = value;
                OnPropertyChanged("Series14Brush");
            }
        }

        public bool HasSeriesData15
        {
            get
            {
                return this.SeriesData15 != null;
            }
        }

        /// <summary>
        /// Slot 15 is the last slot. HasSeries15 is true only for input lists of sixteen or more
        /// entries with ShowSeries15 left on.
        /// </summary>
        public bool HasSeries15
        {
            get
            {
                return SeriesData15 != null && ShowSeries15;
            }
        }

        public bool ShowSeries15
        {
            get
            {
                return showSeries15;
            }
            set
            {
                showSeries15 = value;
                OnPropertyChanged("HasSeries15");
            }
        }

        /// <summary>
        /// Like every name getter, this returns the stored series' own SeriesName unchanged, which
        /// can itself be null.
        /// </summary>
        public string Series15Name
        {
            get
            {
                if (!HasSeries15)
                {
                    return null;
                }
                return this.timeSeriesData15.SeriesName;
            }
        }

        /// <summary>
        /// The constructor gives slot 15 Red. Any later assignment replaces it and notifies
        /// Series15Brush.
        /// </summary>
        public Brush Series15Brush
        {
            get
            {
                return series15Brush;
            }
            set
            {
                series15Brush = value;
                OnPropertyChanged("Series15Brush");
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification. A view reads whatever value was set
        /// in the constructor or assigned before binding.
        /// </summary>
        public bool IsXAxesVisible
        {
            get;
            set;
        }

        public bool IsYAxesVisible
        {
            get;
            set;
        }

        /// <summary>
        /// The backing field is public, so code that writes showLegend directly changes the value
        /// without passing ShowLegend to OnPropertyChanged. Only writes through the property
        /// notify.
        /// </summary>
        public bool showLegend;
        public bool ShowLegend
        {
            get
            {
                return showLegend;
            }
            // The constructor sets this to true, so the legend is enabled by default. The setter
            // notifies even when the new value equals the old one.
            set
            {
                showLegend = value;
                OnPropertyChanged("ShowLegend");
            }
        }

        public void UpdateProperies()
        {

        }
    }
}
