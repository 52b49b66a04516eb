/*
 * Collects resources, each added by its Uri.
 */
using System;

namespace ElleVo.Common.Interfaces
{
    public interface IResourceAggregator
    {
        void AddResource(Uri resourceUri);
    }
}
