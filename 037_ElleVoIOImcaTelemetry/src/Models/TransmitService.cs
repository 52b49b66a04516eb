/*
 * Keeps one TransmitReportService per configured report, all sharing one IWritableIo, and
 * reconciles that set with each new TransmitConfig by report Id. UpdateConfig stores the config
 * and applies it, and GetTransmitReports returns reports only from enabled services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics;
using ElleVo.IODevice;

namespace ElleVo.IO.ImcaTelemetry.Models;

internal class TransmitService : IDisposable
{
    private readonly IWritableIo _writableIo;
    private IGeographic2DCrs outputGeographic2DCrs;
    private readonly List<TransmitReportService> transmitReportServices;

    public TransmitService(IWritableIo writableIo)
    {
        _writableIo = writableIo;
        this.outputGeographic2DCrs = Geodesy.Instance.WGS84;
        this.transmitReportServices = new List<TransmitReportService>();
    }

    public TransmitConfig Config { get; private set; }

    public void UpdateConfig(TransmitConfig config)
    {
        Config = config;
        ApplyConfig();
    }

    private void ApplyConfig()
    {
        // A CRS code with no match among the known geographic systems falls back to WGS84.
        outputGeographic2DCrs = Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.CrsCode == Config.GeographicCrsCode) ?? Geodesy.Instance.WGS84;

        // Pairs services and report configs by Id: a config without a service creates one, a
        // service without a config is removed and disposed, and a matched pair is updated. ToList
        // gathers every pair first, so the list is not changed while the join is still reading it.
        var fullJoin = transmitReportServices.FullOuterJoin(Config.Reports,
            (TransmitReportService i, TransmitReportConfig o ) => i.Id == o.Id).ToList();
        foreach (var (service, config) in fullJoin)
        {
            if (service is null)
            {
                TransmitReportService transmitReportService = TransmitReportService.Create(config, _writableIo, outputGeographic2DCrs);
                transmitReportServices.Add(transmitReportService);
                continue;
            }
            if (config is null)
            {
                transmitReportServices.Remove(service);
                service.Dispose();
                continue;
            }
            service.UpdateConfig(config, outputGeographic2DCrs);
        }
    }

    public IEnumerable<TransmitReport> GetTransmitReports(TimeSpan systemTime)
    {
        // The result is lazy, so each enumeration builds fresh reports.
        return transmitReportServices.Where(i => i.Config.IsEnabled)
            .Select(item => item.GetTransmitReport(systemTime));
    }

    public void Dispose()
    {
        foreach (var service in transmitReportServices)
        {
            service.Dispose();
        }
    }
}
