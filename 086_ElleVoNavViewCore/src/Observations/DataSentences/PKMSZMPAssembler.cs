/*
 * Collects PKMSZMP sections of one transmission at a time, keyed by section number. Once it holds
 * as many sections as the announced count, it returns the joined payload. Decompress then inflates
 * that raw deflate data.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Compression;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class PKMSZMPAssembler
    {
        public int TransmissionNumber { get; private set; }

        public byte[] AddMessage(PKMSZMP zmp)
        {
            // Sections without a payload, such as header-only sentences, are ignored and return
            // null.
            if (zmp?.Payload == null)
                return null;

            // A repeated section number overwrites the earlier section, so a duplicate does not
            // count twice.
            if (zmp.TransmissionNumber == TransmissionNumber)
                messageDictionary[zmp.SectionNumber] = zmp;
            else
            {
                // A different transmission number discards any unfinished sections and takes the
                // new section's count as the target.
                messageDictionary.Clear();
                TransmissionNumber = zmp.TransmissionNumber;
                numberOfSections = zmp.NumberOfSections;
                messageDictionary[zmp.SectionNumber] = zmp;
            }

            if (messageDictionary.Count != numberOfSections)
                return null;

            // Sections are ordered by number before copying: sections 2 then 1 arriving with a
            // count of 2 are copied as 1 then 2.
            var orderList = messageDictionary.OrderBy(i => i.Key);

            var payloadLength = orderList.Sum(i => i.Value.Payload.Length);
            var payload = new byte[payloadLength];
            var offset = 0;

            // Reassemble message payload preserving section number order in case they are not in order
            foreach (var bytes in orderList.Select(i => i.Value.Payload))
            {
                System.Buffer.BlockCopy(bytes, 0, payload, offset, bytes.Length);
                offset += bytes.Length;
            }

            // Clearing makes the next section start an empty set; TransmissionNumber and the
            // section count are kept.
            messageDictionary.Clear();

            return payload;
        }

        public static byte[] Decompress(byte[] input)
        {
            // DeflateStream expects raw deflate data without zlib or gzip headers; invalid data
            // throws from CopyTo.
            using (var output = new MemoryStream())
            using (var stream = new MemoryStream(input))
            using (var def = new DeflateStream(stream, CompressionMode.Decompress))
            {
                def.CopyTo(output);
                return output.ToArray();
            }
        }

        private readonly Dictionary<int, PKMSZMP> messageDictionary = new Dictionary<int, PKMSZMP>();
        private int numberOfSections = -1;
    }
}
