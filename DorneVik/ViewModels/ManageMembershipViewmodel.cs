/*
 * Reads an option value from navigation query parameters and raises a login error flag when the
 * shared bootstrap data holds no member id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DorneVik.Models.Helpers;

namespace DorneVik.ViewModels
{
    public partial class ManageMembershipViewmodel : ObservableObject, IQueryAttributable
    {

        [ObservableProperty]
        string optionSelected;

        [ObservableProperty]
        bool showLoginError;

        public async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // Throws if the query has no "option" key, since the dictionary indexer does not
            // return a default.
            OptionSelected = query["option"].ToString();

            //Edge   - log in from home page and go back to this page
            if (string.IsNullOrWhiteSpace(BootstrapData.MemberId))
            {
                // Only ever set to true here, and never cleared when a later query arrives with a
                // member id present.
                ShowLoginError = true;
            }
        }
    }
}
