/*
 * Contract for a prompt that pushes the user to update. It says whether the prompt should appear,
 * shows it with an optional owner, and exposes figures on version age and the days left before
 * blocking.
 */
namespace Brabenex.Desktop.ViewModel {
    interface IForceUpdatesViewModel {
        bool ShouldBeDisplayed { get; }
        bool Show(object ownerViewModel = null);
        double ActualDelta { get; } 
        double ActualDeltaRounded { get; }
        double DaysUntilBlock { get; }
        bool IsLessThanMonthUntilBlock { get; }
        bool HasNewVersion { get; }
        double NewVersionCheckMonthsDelta { get; }
    }
}
