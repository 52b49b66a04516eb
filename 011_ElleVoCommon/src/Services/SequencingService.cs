using System.Collections.Generic;

namespace ElleVo.Common.Services;

public static class SequencingService
{
  /// <summary>
  /// Assign a new sequence number to a sequence of objects to make sure order is consistent
  /// </summary>
  /// <typeparam name="T"></typeparam>
  /// <param name="targetCollection"></param>
  /// <returns></returns>
  public static IEnumerable<T> Resequence<T>(this IEnumerable<T> targetCollection) where T : ISequencedObject
  {
    var sequenceNumber = 1;
    foreach (var item in targetCollection)
    {
      item.SequenceNumber = sequenceNumber;
      sequenceNumber++;
    }
    return targetCollection;
  }
}
