/*
 * Turns AIS data sentences into decoded messages and raises NewDynamicMessage or NewStaticMessage
 * for each one. A single-sentence message is decoded at once. A multi-sentence message is buffered
 * in order until its last part arrives; then the payloads are joined into one six-bit stream and
 * decoded. GetMessage reads the 6-bit message type and picks a decoder; type 4 and unlisted types
 * produce no event. Decode exceptions are written to Trace rather than thrown. There is only one
 * buffer, so only one multi-part message is assembled at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ElleVo.Common.Ais;
using ElleVo.Common.Events;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.Ais.Models
{
    internal class MessageAccumulator
    {
        private List<AisDataSentence> sentences;
        public event EventHandler<EventArgs<AisMessageStatic>> NewStaticMessage;
        public event EventHandler<EventArgs<AisMessageDynamic>> NewDynamicMessage;

        public void Add(AisDataSentence sentence)
        {

            // Part 1 of a multi-part message always starts a fresh buffer and discards any
            // unfinished one. A later part that arrives while no buffer exists is dropped.
            if (sentence.NumberOfSentences > 1 && (sentences == null || sentence.SentenceNumber == 1))
            {
                sentences = sentence.SentenceNumber == 1 ? new List<AisDataSentence> {sentence} : null;
                return;
            }

            if (sentence.NumberOfSentences > 1)
            {
                // Parts must arrive in sequence, with the expected number being the buffer count
                // plus 1. For example, after parts 1 and 2, part 3 is appended, but a part 4 or a
                // repeated part 2 discards the whole buffer.
                if (sentence.SentenceNumber != sentences.Count + 1)
                {
                    sentences = null;
                    return;
                }

                sentences.Add(sentence);

                // The last part triggers decoding, and the buffer is cleared whether decoding
                // succeeds or throws.
                if (sentence.SentenceNumber >= sentence.NumberOfSentences)
                {
                    try
                    {
                        Process(sentences);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.Message);
                    }
                    sentences = null;
                }
            }
            else
            {
                Process(sentence);
            }

        }

        private void Process(List<AisDataSentence> sentences)
        {
            // Decoding uses the first part's system time and its six-bit stream, with each later
            // part's payload appended in order.
            var first = sentences.First();
            var six = first.AisSix;

            // First sentence already processed
            foreach (var sentence in sentences.Skip(1))
            {
                six.Append(sentence.AisData);
            }

            var msg = GetMessage(first.SystemTime, six);
            if (msg != null)
            {
                // The two type checks are independent, so a message that is both dynamic and
                // static raises both events.
                if (msg is AisMessageDynamic msgAsDynamic)
                {
                    NewDynamicMessage?.Invoke(this, msgAsDynamic);
                }

                if (msg is AisMessageStatic msgAsStatic)
                {
                    NewStaticMessage?.Invoke(this, msgAsStatic);
                }
            }
        }

        private void Process(AisDataSentence sentence)
        {
            try
            {
                var six = new SixBit(sentence.AisData);
                var msg = GetMessage(sentence.SystemTime, six);
                if (msg != null)
                {
                    if (msg is AisMessageDynamic msgAsDynamic)
                    {
                        NewDynamicMessage?.Invoke(this, msgAsDynamic);
                    }

                    if (msg is AisMessageStatic msgAsStatic)
                    {
                        NewStaticMessage?.Invoke(this, msgAsStatic);
                    }
                }

            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        private static IAisMessage GetMessage(TimeSpan systemTime, SixBit sixBit)
        {
            // The first 6 bits hold the message type, and each decoder continues reading from the
            // bit after them.
            var messageType = sixBit.GetUInt(6);

            switch (messageType)
            {
                // Types 1, 2 and 3 share one factory, which is passed the type number.
                case 1:
                    // class a position report
                    return AisMessageDynamic.Create(AisPositionReportClassAFactory.FromSixBit(systemTime, sixBit, messageType));
                case 2:
                    // also a class a position report
                    return AisMessageDynamic.Create(AisPositionReportClassAFactory.FromSixBit(systemTime, sixBit, messageType));
                case 3:
                    // also a class a position report
                    return AisMessageDynamic.Create(AisPositionReportClassAFactory.FromSixBit(systemTime, sixBit, messageType));
                // Base station reports are recognised but produce no event.
                case 4:
                    // base station report
                    return null;
                case 5:
                    // class a report
                    return AisMessageStatic.Create(AisMessageType5.FromSixBit(systemTime, sixBit));
                case 18:
                    return AisMessageDynamic.Create(AisMessageType18.FromSixBit(systemTime, sixBit));
                case 19:
                    return AisMessageStatic.Create(AisMessageType19.FromSixBit(systemTime, sixBit));
                case 24:
                    return AisMessageStatic.Create(AisMessageType24.FromSixBit(systemTime, sixBit));
                default:
                    return null;
            }

        }
    }
}
