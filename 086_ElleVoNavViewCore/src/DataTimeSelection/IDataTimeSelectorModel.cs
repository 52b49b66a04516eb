/*
 * Model for picking times: a displayed start and end, a selected start and end, and a list of
 * session periods.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.DataTimeSelection {
    public interface IDataTimeSelectorModel {

        DateTime DisplayStart { get; set; }

        DateTime DisplayEnd { get; set; }

        DateTime SelectedStart { get; set; }

        DateTime SelectedEnd { get; set; }

        List<TimePeriod> GetSessions();
    }
}
