/*
 * Exposes a fixed build timestamp, parsed and converted to UTC on each read.
 */
using System;

namespace ElleVo.AppCore.License
{
    internal static class BuildInfo
    {
        public static DateTime BuildTimestampUtc => DateTime.Parse(@"2026-01-11T15:04:13.7398902Z").ToUniversalTime();
    }
}
