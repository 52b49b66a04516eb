/*
 * Keeps a read-only view of query schedules. Schedules are created, added and removed with
 * matching events, started asynchronously, and their configuration is loaded and saved.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElleVo.Common.Events;
using ElleVo.DataArchive.Models;

namespace ElleVo.DataArchive.Query.Models
{
  internal interface IQuerySchedulerService : ISaveConfig
  {
    IReadOnlyList<QuerySchedule> Items { get; }
    QuerySchedule CreateNewitem();
    void Add(QuerySchedule item);
    void Remove(QuerySchedule item);
    Task StartSchedules();

    event EventHandler<EventArgs<QuerySchedule>> Added;
    event EventHandler<EventArgs<QuerySchedule>> Removed;
    void LoadConfig();
  }
}
