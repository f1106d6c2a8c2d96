/*
 * Holds one ID document photo, uploads it through ICustomerService, and on success saves the new
 * profile status to secure storage and refreshes bootstrap values. Initialize creates
 * DeletePhotoCommand, so the command is null until it runs.
 */
namespace DorneVik.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using DorneVik.Interfaces;
    using DorneVik.Models;

    public partial class RegDocVerificationViewModel : ObservableObject
    {
        [ObservableProperty]
        private VerificationIDDto verificationDoc;
        [ObservableProperty]
        private bool loadingDataFromServer;

        public RegDocVerificationViewModel(ICustomerService customerService)
        {
            this.CustomerService = customerService;
        }

        public RelayCommand<VerificationIDDto> DeletePhotoCommand { get; set; }

        private ICustomerService CustomerService { get; }

        public async Task<bool> UploadID()
        {
            // With no photo added, it returns false without calling the service.
            if (this.verificationDoc == null)
            {
                return false;
            }

            try
            {
                // The finally block resets this flag on every exit, including the early return and
                // exceptions.
                this.LoadingDataFromServer = true;

                var response = await this.CustomerService.UploadVerificationId(this.verificationDoc);

                // The status is stored only when the service took the document.
                if (!response)
                    return false;
                // Saves the enum's integer value as text under the "status" key.
                await Microsoft.Maui.Storage.SecureStorage.Default.SetAsync("status", ((int)ProfileStatusEnum.IdUploaded).ToString());
                await DorneVik.Models.Helpers.BootstrapData.UpdateBootstrapValuesAsync();

                return response;
            }
            catch (Exception)
            {
                // Exceptions from the upload, the storage write or the bootstrap refresh all
                // return false, even if the service already accepted the document.
                return false;
            }
            finally
            {
                this.LoadingDataFromServer = false;
            }
        }

        private void DeletePhotoAction(VerificationIDDto obj)
        {
            if (obj != null)
            {
                // Clears the photo only when the given object's hash code matches the one
                // currently held.
                if (this.verificationDoc != null && this.verificationDoc.GetHashCode() == obj.GetHashCode())
                {
                    this.verificationDoc = null;
                }
            }
        }

        internal void AddVerificationPhoto(byte[] b)
        {
            // Replaces any earlier photo, so only one document is held at a time.
            this.verificationDoc = new VerificationIDDto { ImageBytes = b };
        }

        public async Task Initialize()
        {
            this.DeletePhotoCommand = new RelayCommand<VerificationIDDto>(this.DeletePhotoAction);
        }
    }
}
