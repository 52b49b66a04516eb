/*
 * Abstract base for a device port that keeps local copies of the port's input, output and log
 * message lists and its echo, enable and multiplex flags. Parse methods rebuild those lists from
 * space-split lines of device text, where args[index] is the keyword. Each async method sends one
 * text command through Io and then updates local state, either by setting the flag or list
 * directly or by re-parsing the device's reply. Subclasses supply the command id and the
 * single-argument input parser that reply lines are routed through.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    internal abstract class Port : BindableObject
    {
        private readonly List<string> inputMessages;
        private readonly List<OutputMessage> outputMessages;
        private readonly List<string> logMessages;

        protected Port(PortConfig config, ILodestarIO io)
        {
            this.Io = io;
            this.Config = config;

            this.inputMessages = new List<string>();
            this.outputMessages = new List<OutputMessage>();
            this.logMessages = new List<string>();
        }

        public ILodestarIO Io { get; }

        public PortConfig Config { get; }

        public string Id => this.Config.Id;
        public string Name => this.Config.Name;
        public virtual string CommandId => this.Id;

        public IReadOnlyList<string> InputMessages => this.inputMessages.AsReadOnly();
        public IReadOnlyList<OutputMessage> OutputMessages => this.outputMessages.AsReadOnly();
        public IReadOnlyList<string> LogMessages => this.logMessages.AsReadOnly();

        /// <summary>
        /// For MSG, the token after the keyword picks the action: "0" empties the list, "+" appends
        /// a message built from the tokens after it, and anything else replaces the list with one
        /// message built from that token onward. Tracing the example below with index 2: args[3] is
        /// "+", so OutputMessage.Create starts at args[4], "PHINS". Keywords other than the four
        /// listed leave state unchanged.
        /// </summary>
        public virtual void ParseOutputConfig(string[] args, int index)
        {
            switch (args[index])
            {
                // OP 4000 MSG + PHINS 1 SRC 0 RP 0
                case "MSG":
                    switch (args[index + 1])
                    {
                        case "0":
                            this.outputMessages.Clear();
                            break;
                        case "+":
                            this.outputMessages.Add(OutputMessage.Create(args, index + 2));
                            break;
                        default:
                            this.outputMessages.Clear();
                            this.outputMessages.Add(OutputMessage.Create(args, index + 1));
                            break;
                    }
                    break;
                case "MULTIPLEX":
                    this.Config.IsMultiplex = args[index + 1].FromLodestarBool();
                    break;
                case "EN":
                    this.Config.IsEnabled = args[index + 1].FromLodestarBool();
                    break;
                case "ECHO":
                    this.Config.IsEcho = args[index + 1].FromLodestarBool();
                    break;
            }
        }

        /// <summary>
        /// Same rules as the output MSG case, but it stores the bare message id; for the example
        /// below at index 2, args[3] is "+" and args[4], "INSAIM0", is appended.
        /// </summary>
        protected virtual void ParseInputConfig(string[] args, int index)
        {
            switch (args[index])
            {
                // IN C1 MSG + INSAIM0
                case "MSG":
                    switch (args[index + 1])
                    {
                        case "0":
                            this.inputMessages.Clear();
                            break;
                        case "+":
                            this.inputMessages.Add(args[index + 2]);
                            break;
                        default:
                            this.inputMessages.Clear();
                            this.inputMessages.Add(args[index + 1]);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// args[index] is not checked. Every token after it replaces the list, so "LOG SD MSG A B"
        /// at index 2 yields [A, B], while a lone "0" after it empties the list.
        /// </summary>
        public virtual void ParseLogConfig(string[] args, int index)
        {
            if (args[index + 1] == "0")
            {
                this.logMessages.Clear();
            }
            else
            {
                this.logMessages.Clear();
                this.logMessages.AddRange(args.Skip(index + 1));
            }
        }

        /// <summary>
        /// Config changes only after the reply arrives, so if the send throws, the local flag keeps
        /// its old value. EN and MULTIPLEX below follow the same pattern.
        /// </summary>
        public async Task SetEchoAsync(bool value)
        {
            await this.Io.SendCommandAndGetReplyAsync($@"OP {this.CommandId} ECHO {value.ToLodestarString()}").ConfigureAwait(false);
            this.Config.IsEcho = value;
        }

        public async Task SetEnabledAsync(bool value)
        {
            await this.Io.SendCommandAndGetReplyAsync($@"OP {this.CommandId} EN {value.ToLodestarString()}").ConfigureAwait(false);
            this.Config.IsEnabled = value;
        }

        public async Task SetMultiplexAsync(bool value)
        {
            await this.Io.SendCommandAndGetReplyAsync($@"OP {this.CommandId} MULTIPLEX {value.ToLodestarString()}").ConfigureAwait(false);
            this.Config.IsMultiplex = value;
        }

        /// <summary>
        /// Each reply line goes to the subclass's ParseInputConfig(string[]), not to the protected
        /// indexed overload; an empty reply yields no lines and changes nothing.
        /// </summary>
        private void ParseInputMessageConfig(string value)
        {
            using var stringReader = new StringReader(value);

            while (stringReader.ReadLine() is { } line)
            {
                var args = line.Split(' ');
                this.ParseInputConfig(args);
            }
        }

        public async Task AddInputMessageAsync(string messageId)
        {
            var result = await this.Io.SendCommandAndGetReplyAsync($@"IN {this.CommandId} MSG + {messageId}").ConfigureAwait(false);
            this.ParseInputMessageConfig(result);
        }

        public async Task RemoveInputMessageAsync(string messageId)
        {
            var result = await this.Io.SendCommandAndGetReplyAsync($@"IN {this.CommandId} MSG - {messageId}").ConfigureAwait(false);
            this.ParseInputMessageConfig(result);
        }

        /// <summary>
        /// The list is cleared locally without reading the reply.
        /// </summary>
        public async Task ClearAllInputMessages()
        {
            await this.Io.SendCommandAndGetReplyAsync($@"IN {this.CommandId} MSG 0").ConfigureAwait(false);
            this.inputMessages.Clear();
        }

        private void ParseOutputMessageConfig(string value)
        {
            using var stringReader = new StringReader(value);

            while (stringReader.ReadLine() is { } line)
            {
                var args = line.Split(' ');
                // Index 2 assumes reply lines that start with OP, then the port id, then MSG, so
                // the keyword is the third token.
                this.ParseOutputConfig(args, 2);
            }
        }

        public async Task AddOutputMessageAsync(string messageId, double rate = 1, MessageSource source = MessageSource.AHRS, int remotePoint = 0)
        {
            // The rate is formatted with the invariant culture, so the device always receives a
            // dot decimal separator.
            var result = await this.Io.SendCommandAndGetReplyAsync($@"OP {this.CommandId} MSG + {messageId} {rate.ToString(CultureInfo.InvariantCulture)} SRC {(int)source} RP {remotePoint}").ConfigureAwait(false);
            this.ParseOutputMessageConfig(result);
        }

        public async Task RemoveOutputMessageAsync(string messageId)
        {
            var result = await this.Io.SendCommandAndGetReplyAsync($@"OP {this.CommandId} MSG - {messageId}").ConfigureAwait(false);
            this.ParseOutputMessageConfig(result);
        }

        public async Task ClearAllOutputMessagesAsync()
        {
            await this.Io.SendCommandAndGetReplyAsync($@"OP {this.CommandId} MSG 0").ConfigureAwait(false);
            this.outputMessages.Clear();
        }

        public void ParseLogMessageConfig(string value)
        {
            using var stringReader = new StringReader(value);
            while (stringReader.ReadLine() is { } line)
            {
                var args = line.Split(' ');
                // As with outputs, index 2 points at the token after LOG and the port id.
                this.ParseLogConfig(args, 2);
            }
        }

        /// <summary>
        /// The optional timeout is passed straight to Io; the raw reply is written to trace output
        /// before parsing.
        /// </summary>
        public async Task AddLogMessageAsync(string messageId, TimeSpan? timeout = null)
        {
            var result = await this.Io.SendCommandAndGetReplyAsync($@"LOG {this.CommandId} MSG + {messageId}", timeout).ConfigureAwait(false);
            Trace.WriteLine(result);
            this.ParseLogMessageConfig(result);
        }

        public async Task RemoveLogMessageAsync(string messageId, TimeSpan? timeout = null)
        {
            var result = await this.Io.SendCommandAndGetReplyAsync($@"LOG {this.CommandId} MSG - {messageId}", timeout).ConfigureAwait(false);
            this.ParseLogMessageConfig(result);
        }

        public async Task ClearAllLogMessagesAsync()
        {
            await this.Io.SendCommandAndGetReplyAsync($@"LOG {this.CommandId} MSG 0").ConfigureAwait(false);
            this.logMessages.Clear();
        }

        /// <summary>
        /// Only flags that differ from the current Config are sent, in the order echo, enable,
        /// multiplex. Each setter updates Config as it completes, so a failure partway through
        /// leaves the earlier flags applied.
        /// </summary>
        protected async Task ApplyConfigAsync(PortConfig config)
        {
            if (config.IsEcho != this.Config.IsEcho)
            {
                await this.SetEchoAsync(config.IsEcho).ConfigureAwait(false);
            }

            if (config.IsEnabled != this.Config.IsEnabled)
            {
                await this.SetEnabledAsync(config.IsEnabled).ConfigureAwait(false);
            }

            if (config.IsMultiplex != this.Config.IsMultiplex)
            {
                await this.SetMultiplexAsync(config.IsMultiplex).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Receives the whole space-split line, with the keyword at args[0] and the port id at
        /// args[1], as PortManager.ParseLine passes it; reply lines from the input commands are
        /// also passed as whole lines.
        /// </summary>
        public abstract void ParseInputConfig(string[] args);
    }
}
