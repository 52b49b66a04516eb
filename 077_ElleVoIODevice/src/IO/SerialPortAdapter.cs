/*
 * Wraps a System.IO.Ports.SerialPort as a StreamResource so it can be used like the other stream
 * adapters. BeginReceive hooks the port's DataReceived and ErrorReceived events. Each burst of
 * received characters is read in full and raised as one DataReceived event, stamped with
 * TimeController.SystemNow. Write sends bytes only to an open port and then raises
 * DataTransmitted. CTS and CD pin changes go out through a PinChanged event, and the adapter stays
 * subscribed to the port's pin event only while that event has subscribers. Failures in event
 * handlers are recorded in the inherited counters and last-error fields instead of being thrown.
 */
using System;
using System.IO.Ports;
using ElleVo.Common.Time;
using ElleVo.IODevice.IO;

namespace ElleVo.IODevice.IO
{
    public class SerialPortAdapter : StreamResource
    {
        /// <summary>
        /// The adapter owns the port. Dispose disposes it and sets this field to null, so the
        /// adapter must not be used after Dispose.
        /// </summary>
        private SerialPort _serialPort;

        /// <summary>
        /// The port is not opened here. Write and BeginReceive check IsOpen themselves.
        /// </summary>
        public SerialPortAdapter(SerialPort serialPort)
        {
            _serialPort = serialPort;
        }

        public override string DisplayName
        {
            // ReSharper disable once StringLiteralTypo
            get { return string.Format("Serial Port {0}", _serialPort.PortName); }
        }

        public bool IsOpen
        {
            get { return _serialPort.IsOpen; }
        }

        /// <summary>
        /// Occurs when a pin on the serial port changes
        /// </summary>
        public event EventHandler<SerialInputPinChangedEventArgs> PinChanged
        {
            // Removing before adding keeps exactly one serialPort_PinChanged subscription on the
            // port, however many handlers are added, because removing a handler that is not
            // attached does nothing.
            add
            {
                pinChanged += value;
                _serialPort.PinChanged -= serialPort_PinChanged;
                _serialPort.PinChanged += serialPort_PinChanged;
            }

            remove
            {
                // The port subscription is dropped only when the last subscriber leaves, which is
                // when pinChanged becomes null.
                pinChanged -= value;
                // _serialPort may have already been disposed
                if (_serialPort != null && pinChanged == null)
                {
                    _serialPort.PinChanged -= serialPort_PinChanged;
                }
            }
        }

        /// <summary>
        /// Backing delegate for the public PinChanged event, so its add and remove accessors can
        /// manage the port subscription.
        /// </summary>
        private event EventHandler<SerialInputPinChangedEventArgs> pinChanged;

        private void NotifyPinChanged(SerialInputPinChangedEventArgs e)
        {
            // Copying to a local means an unsubscribe on another thread cannot null the delegate
            // between the check and the call.
            EventHandler<SerialInputPinChangedEventArgs> handler = pinChanged;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Only CTS and CD changes are forwarded, and every other SerialPinChange value is dropped.
        /// The held state is reported inverted, so a held (true) CTS line gives LineEdge.Low.
        /// </summary>
        private void serialPort_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            TimeSpan sysTime = TimeController.SystemNow;

            switch (e.EventType)
            {
                case SerialPinChange.CtsChanged:
                    NotifyPinChanged(new SerialInputPinChangedEventArgs(sysTime, SerialPinChange.CtsChanged,
                        _serialPort.CtsHolding ? LineEdge.Low : LineEdge.High));
                    break;

                case SerialPinChange.CDChanged:
                    NotifyPinChanged(new SerialInputPinChangedEventArgs(sysTime, SerialPinChange.CDChanged,
                        _serialPort.CDHolding ? LineEdge.Low : LineEdge.High));
                    break;
            }
        }

        private void serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            ErrorCount++;
        }

        /// <summary>
        /// Event function for serial data received
        /// </summary>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                SerialData eventType = e.EventType;

                // SerialData.Eof notifications fall through and are ignored.
                if (eventType == SerialData.Chars)
                {
                    TimeSpan sysTime = TimeController.SystemNow;
                    // Takes a snapshot of the bytes available now. Bytes that arrive later are
                    // left for the next DataReceived event.
                    int bytesToRead = _serialPort.BytesToRead;
                    if (bytesToRead > 0)
                    {
                        byte[] buffer = new byte[bytesToRead];
                        int bytesRead = 0;
                        // Docs for SerialPort.Read state that the method blocks until at least one by is read.
                        do
                        {
                            // Read may return fewer bytes than asked for, so the offset advances.
                            // For example, with 10 bytes available, a first Read of 6 leads to a
                            // second request for 4 bytes at offset 6.
                            bytesRead += _serialPort.Read(buffer, bytesRead, bytesToRead - bytesRead);
                        } while (bytesRead < bytesToRead);

                        // A new array is allocated for each event and is not reused by the adapter
                        // afterwards.
                        OnDataReceived(new RawDataReceivedEventArgs(sysTime, buffer, 0, buffer.Length));

                        // The counters advance only after subscribers return. If a subscriber
                        // throws, the catch below records the error and the bytes go uncounted.
                        RxByteCount += bytesToRead;
                        LastRxTime = sysTime;
                    }
                }
            }
            catch (Exception exception)
            {
                // Runs on the port's event thread, so the exception is recorded rather than
                // rethrown.
                LastError = exception.Message;
                LastErrorTime = TimeController.SystemNow;
                ErrorCount++;
            }
        }

        public override void BeginReceive()
        {
            if (_serialPort.IsOpen)
            {
                // Drops bytes that arrived before receiving started. This runs only on an open
                // port, because DiscardInBuffer throws on a closed one.
                _serialPort.DiscardInBuffer();
            }

            // Removing before adding makes repeated BeginReceive calls leave a single subscription
            // for each event.
            _serialPort.ErrorReceived -= serialPort_ErrorReceived;
            _serialPort.ErrorReceived += serialPort_ErrorReceived;
            _serialPort.DataReceived -= serialPort_DataReceived;
            _serialPort.DataReceived += serialPort_DataReceived;
        }

        public override void EndReceive()
        {
            // Leaves the PinChanged subscription in place, so pin events continue after
            // EndReceive.
            _serialPort.ErrorReceived -= serialPort_ErrorReceived;
            _serialPort.DataReceived -= serialPort_DataReceived;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            TimeSpan sysTime = TimeController.SystemNow;

            // A write to a closed port does not throw. It is counted as an error, LastError is set
            // and no DataTransmitted event is raised.
            if (_serialPort.IsOpen)
            {
                // Exceptions from SerialPort.Write reach the caller, and in that case TxByteCount
                // and LastTxTime stay unchanged.
                _serialPort.Write(buffer, offset, count);
                TxByteCount += count;
                LastTxTime = sysTime;

                NotifyDataTransmitted(sysTime, buffer, offset, count);
            }
            else
            {
                ErrorCount++;

                LastError = "Invalid write operation." + "The port is closed.";
                LastErrorTime = sysTime;
            }
        }

        #region Dispose Pattern
        
        public override void Dispose()
        {
            // The null check makes a second Dispose call do nothing.
            if (_serialPort != null)
            {
                _serialPort.ErrorReceived -= serialPort_ErrorReceived;
                _serialPort.DataReceived -= serialPort_DataReceived;
                _serialPort.PinChanged -= serialPort_PinChanged;
                _serialPort.Dispose();
                _serialPort = null;
            }
        }

        #endregion
    }
}
