/*
 * Contract for the stat pack state: ids, start count and record start date, in both decoded and
 * raw form.
 */
using System;

namespace Brabenex.Desktop.Model {
    interface IStatPackStorage {
        Guid UserId { get; }
        Guid PackId { get; set; }
        DateTime StatPackRecordStarted { get; set; }
        int TimesStarted { get; set; }
        int StatPackRecordStartedEncoded { get; }
    }
}
