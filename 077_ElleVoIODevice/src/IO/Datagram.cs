/*
 * Holds one bus datagram: its direction, plus display strings for its UTC time and payload that
 * are built lazily. Each string is formatted on the first read of its property and then cached, so
 * a datagram that is never displayed costs no formatting. SetField and OnPropertyChanged give
 * derived classes change notification; none of the properties shown here raises it, since all are
 * read-only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// A class holding a datagram of any bus.
    /// </summary>
    public class Datagram : INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Passed to the converter as the second argument for the short DataString, while
        /// FullDataString passes the whole data length instead.
        /// </summary>
        private const int defaultNumberOfCharPerLine = 100;

        #endregion

        #region Lazies

        private readonly Lazy<string> timeString;
        private readonly Lazy<string> dataString;
        private readonly Lazy<string> fullDataString;

        #endregion

        #region Ctor

        public Datagram(DataDirection direction, DateTime utcTime, byte[] data, DataToStringConverterStrategy stringConverter)
        {
            Direction = direction;
            timeString = new Lazy<string>(() => utcTime.ToDateTimeUserString());
            // The lambda captures data and the converter, so the array is read only when the
            // property is first accessed, not at construction.
            dataString = new Lazy<string>(() => stringConverter.Convert(data, defaultNumberOfCharPerLine));
            // Uses data.Length, so reading FullDataString throws if data was null.
            fullDataString = new Lazy<string>(() => stringConverter.Convert(data, data.Length));
        }

        #endregion

        #region Public Properties

        public DataDirection Direction { get; }

        public string TimeString => timeString.Value;

        public string DataString => dataString.Value;

        public string FullDataString => fullDataString.Value;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected Methods

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return false and raise no PropertyChanged, so bound views are not
            // refreshed for a no-op assignment.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion
    }
}
