/*
 * Prints every observation read from a channel, using two loop styles that differ in how they end.
 */
using System.Threading.Channels;
using System.Threading.Tasks;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models;

class Bob
{
    static async ValueTask ConsumeWithNestedWhileAsync(
        ChannelReader<Observation> reader)
    {
        while (true)
        {
            while (reader.TryRead(out Observation? item))
            {
                System.Console.WriteLine(item);
            }
            // WaitToReadAsync returns false once the channel is completed and empty, which is what
            // ends the outer loop.
            if (!await reader.WaitToReadAsync())
            {
                break;
            }
        }
    }
    
    static async ValueTask ConsumeWithWhileAsync(
        ChannelReader<Observation> reader)
    {
        // Ends only when ReadAsync throws on a completed, empty channel.
        while (true)
        {
            Observation? item = await reader.ReadAsync();
            System.Console.WriteLine(item);
        }
    }
}
