/*
 * Backs a photo-registration step with four photo slots. Initialize must run first: it creates the
 * four empty slots and the delete command, and AddPhoto and deletion both index into that
 * collection. AddPhoto replaces a slot by position and deletion blanks it, so each slot keeps its
 * place. UploadPhotos sends every slot, empty ones included, to the customer service. On success
 * it records the photos-uploaded status in secure storage and refreshes bootstrap values, with
 * LoadingData raised while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Timers;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;
using System.Security.Cryptography.X509Certificates;

namespace DorneVik.ViewModels
{
    public partial class RegPhotosViewModel : ObservableObject
    {
        [ObservableProperty ]
        ObservableCollection<PhotoDto> photos;

            [ObservableProperty ]
        bool loadingData;

        public RegPhotosViewModel(ICustomerService customerService)
        {
            this.CustomerService = customerService;
        }

        public RelayCommand<PhotoDto> DeletePhotoCommand { get; set; }

        public ICustomerService CustomerService { get; }

        public async Task<bool> UploadPhotos()
        {
            try
            {
                LoadingData = true;
                // If Initialize has not run, Photos is null, so ToList throws and the catch
                // returns false.
                var res = await CustomerService.UploadPictures(Photos.ToList());
                // A refused upload leaves the member on this step.
                if (!res)
                    return false;
                ///update secure storage
                await Microsoft.Maui.Storage.SecureStorage.Default.SetAsync("status", ((int)ProfileStatusEnum.PhotosUploaded).ToString());
                await BootstrapData.UpdateBootstrapValuesAsync();

                return res;
            }
            catch (Exception ex)
            {
                // A failure after the status write, such as in the bootstrap refresh, still
                // returns false.
                return false;
            }
            finally
            {
                LoadingData = false;
            }
        }

        /// <summary>
        /// Deleting empties the slot, so the four slots keep their places.
        /// </summary>
        void DeletePhotoAction(PhotoDto obj)
        {
            if(obj != null)
                Photos[Photos.IndexOf(obj)] = new PhotoDto();
        }

        internal void AddPhoto(byte[] b, int index)
        {            
            // With four slots, index 2 removes slot 2 and inserts the new photo there, so the
            // count stays four. When index equals Count, nothing is removed and the photo is
            // appended.
            if (Photos != null && Photos.Count > index)
            {
                Photos.RemoveAt(index);
            }
            Photos.Insert(index, new PhotoDto() { ImageBytes = b });
        }

        public async Task Initialize()
        {
            Photos = new ObservableCollection<PhotoDto>();
            for (int i = 0; i < 4; i++)
            {
                Photos.Add(new PhotoDto());
            }
            DeletePhotoCommand = new RelayCommand<PhotoDto>(DeletePhotoAction);            
        }
    }
}
