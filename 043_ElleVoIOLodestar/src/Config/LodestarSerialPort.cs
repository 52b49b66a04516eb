/*
 * A serial port built on Port, with its settings held in a LodestarSerialPortConfig: baud rate,
 * data bits, parity, stop bits, protocol and power pass-through. The Parse methods fill those
 * settings from OP, IN, PORT and TRIG lines read from the device. Each Set…Async method sends one
 * command, waits for the reply, and only then updates the local copy. ApplyConfigAsync compares a
 * wanted config with the current one and sends only the groups of settings that differ, then hands
 * over to the base class.
 */
using System;

namespace ElleVo.IO.Lodestar.Config
{
    internal class LodestarSerialPort : Port
    {
        /// <summary>
        /// Uses id "0" and does not call WithTrigger, so Trigger stays null on this port.
        /// </summary>
        public static LodestarSerialPort CreateConsolePort(ILodestarIO io)
        {
            return new LodestarSerialPort("0", "Console", io);
        }

        public static LodestarSerialPort CreatePort(string id, string name, ILodestarIO io)
        {
            return new LodestarSerialPort(id, name, io).WithTrigger();
        }

        public LodestarSerialPort(string id, string name, ILodestarIO io)
            : base(new LodestarSerialPortConfig { Id = id, Name = name }, io)
        { }

        /// <summary>
        /// The constructor always passes a LodestarSerialPortConfig, so this cast returns that
        /// object; `as` would give null for any other type.
        /// </summary>
        public LodestarSerialPortConfig SerialPortConfig => Config as LodestarSerialPortConfig;

        private LodestarSerialPort WithTrigger()
        {
            Trigger = new Trigger(this);
            return this;
        }

        public Trigger Trigger { get; private set; }

        /// <summary>
        /// args[index] is the keyword and its values follow it. For "SER" the next four tokens are
        /// baud, data bits, parity and stop bits. For example, "SER 115200 8 &lt;parity&gt; 1" sets
        /// BaudRate 115200, DataBits 8 and StopBits 1. int.Parse throws on a token that is not a
        /// number. Keywords not handled here are passed to Port.
        /// </summary>
        public override void ParseOutputConfig(string[] args, int index)
        {
            switch (args[index])
            {
                case "SER":
                    SerialPortConfig.BaudRate = int.Parse(args[index + 1]);
                    SerialPortConfig.DataBits = int.Parse(args[index + 2]);
                    SerialPortConfig.Parity = args[index + 3].ToLodestarParity();
                    SerialPortConfig.StopBits = int.Parse(args[index + 4]);
                    break;
                case "BAUD":
                    SerialPortConfig.BaudRate = int.Parse(args[index + 1]);
                    break;
                case "DATA":
                    SerialPortConfig.DataBits = int.Parse(args[index + 1]);
                    break;
                case "PAR":
                    SerialPortConfig.Parity = args[index + 1].ToLodestarParity();
                    break;
                case "STOP":
                    SerialPortConfig.StopBits = int.Parse(args[index + 1]);
                    break;
                case "PROT":
                    SerialPortConfig.Protocol = args[index + 1].ToUartMode();
                    break;
                default:
                    base.ParseOutputConfig(args, index);
                    break;
            }
        }

        public override void ParseInputConfig(string[] args)
        {
            // Skips the "IN" token and the port id, so Port starts reading at the first setting.
            const int offset = 2; // "IN", port-id

            base.ParseInputConfig(args, offset);
        }

        /// <summary>
        /// PORT command has a different format, so it cannot use the shared
        /// ParseOutputConfig function
        /// </summary>
        /// <param name="args">parameters for the PORT command</param>
        /// <param name="index">starting index to start looking at args</param>
        public virtual void ParsePortConfig(string[] args, int index)
        {
            // Only PWRPASS is read here; any other PORT keyword is ignored without an error.
            switch (args[index])
            {
                case "PWRPASS":
                    SerialPortConfig.IsPowerPassThrough = args[index + 1].FromLodestarBool();
                    break;
            }
        }

        public void ParseTrigConfig(string[] args)
        {
            // Lines that do not start with TRIG are ignored, so callers can pass any line.
            if (args[0] != "TRIG") { return; }
            Trigger.ParseLine(args);
        }

        /// <summary>
        /// Sends the same "OP &lt;id&gt; SER baud data parity stop" form that ParseOutputConfig
        /// reads in its "SER" case.
        /// </summary>
        public async System.Threading.Tasks.Task SetSerialConfigAsync(int baud, int dataBits, LodestarParity parity, int stopBits)
        {
            await Io.SendCommandAndGetReplyAsync(
                $"OP {Id} SER {baud} {dataBits} {parity.ToLodestarString()} {stopBits}"
            );
            // The local values change only after the awaited reply. If sending throws, the config
            // keeps its old values.
            SerialPortConfig.BaudRate = baud;
            SerialPortConfig.DataBits = dataBits;
            SerialPortConfig.Parity = parity;
            SerialPortConfig.StopBits = stopBits;
        }

        public async System.Threading.Tasks.Task SetSerialProtocolAsync(UartMode mode)
        {
            await Io.SendCommandAndGetReplyAsync(
                "OP " + Id + " PROT " + mode.ToLodestarString()
            );
            SerialPortConfig.Protocol = mode;
        }

        public async System.Threading.Tasks.Task SetPowerPassThroughAsync(bool value)
        {
            // Power pass-through is set with the PORT command, not OP, which matches where
            // ParsePortConfig reads it.
            await Io.SendCommandAndGetReplyAsync("PORT " + Id + " PWRPASS " + value.ToLodestarString());
            SerialPortConfig.IsPowerPassThrough = value;
        }

        public async System.Threading.Tasks.Task ApplyConfigAsync(LodestarSerialPortConfig config)
        {
            // If any one of the four serial values differs, all four are sent together in one SER
            // command.
            if (config.BaudRate != SerialPortConfig.BaudRate ||
                config.DataBits != SerialPortConfig.DataBits ||
                config.Parity != SerialPortConfig.Parity ||
                config.StopBits != SerialPortConfig.StopBits)
            {
                await SetSerialConfigAsync(config.BaudRate, config.DataBits, config.Parity, config.StopBits);
            }
            if (config.Protocol != SerialPortConfig.Protocol)
            {
                await SetSerialProtocolAsync(config.Protocol);
            }
            if (config.IsPowerPassThrough != SerialPortConfig.IsPowerPassThrough)
            {
                await SetPowerPassThroughAsync(config.IsPowerPassThrough);
            }
            // The base settings are applied after the serial-specific ones.
            await base.ApplyConfigAsync(config);
        }
    }
}
