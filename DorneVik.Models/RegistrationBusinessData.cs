/*
 * Bundles the four registration option groups into one object for binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DorneVik.Models
{
    /// <summary>
    /// Information needed to submit job
    /// </summary>
    public partial class RegistrationBusinessData : ObservableObject
    {
        /// <summary>
        /// Each generated property notifies when its whole group is replaced, not when something
        /// inside it changes.
        /// </summary>
        [ObservableProperty]
        RegBasicBusinessData basicBusinessData;
        [ObservableProperty]
        RegReligionBusinessData religionBusinessData;

        [ObservableProperty]
        RegEducationOccInfo regEducationOccInfo;

        [ObservableProperty]
        RegHabbitsBusinessData regHabbitsBusinessData;
    }
}
