/*
 * Holds the about-me text and an editable photo list for a registration step, taking the initial
 * text from the shared registration view model through RegistrationHelper. The constructor starts
 * Photos empty. AddPhoto inserts raw image bytes at a given position, and DeletePhotoCommand
 * removes an entry. DeletePhotoCommand only exists after Initialize runs, so Initialize must be
 * called before the command is bound or invoked.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.ApplicationModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;
using DorneVik.Helpers;

namespace DorneVik.ViewModels
{
    public partial class RegAboutMeViewModel : ObservableObject
    {
        RegistrationViewModel registrationViewModel;

        [ObservableProperty]
        string aboutMe;

        [ObservableProperty]
        ObservableCollection<PhotoDto> photos;

        [ObservableProperty]
        RegistrationBusinessData regBusinessData;

        [ObservableProperty]
        bool loadingDataFromServer;

        [ObservableProperty]
        IBusinessDataService businessDataService;

        public RegAboutMeViewModel(IBusinessDataService businessDataService, RegistrationBusinessData regBusinessData, RegistrationViewModel regViewModel)
        {
            RegBusinessData = regBusinessData;
            BusinessDataService = businessDataService;
            registrationViewModel = regViewModel;
            Photos = new ObservableCollection<PhotoDto>();
        }

        public RelayCommand<PhotoDto> DeletePhotoCommand { get; set; }

        void DeletePhotoAction(PhotoDto obj)
        {
            // A null parameter is ignored, and removing a photo that is not in the list does
            // nothing.
            if(obj != null)
            {
                Photos.Remove(obj);
            }
        }

        /// <summary>
        /// Insert throws if index is negative or greater than the current photo count; an index
        /// equal to the count appends the photo.
        /// </summary>
        internal void AddPhoto(byte[] b, int index)
        {
            Photos.Insert(index, new PhotoDto { ImageBytes = b });
        }

        public async Task Initialize()
        {
            DeletePhotoCommand = new RelayCommand<PhotoDto>(DeletePhotoAction);

            AboutMe = RegistrationHelper.GetAboutMe(this.registrationViewModel);
        }
    }
}
