using DorneVik.Models;
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class RegPhotosPage : ContentPage
{
    bool addingPic = false;
    public RegPhotosViewModel ViewModel { get; }

    /// <summary>
    /// The same limit as the verification document: 3 * 1024 * 1000 bytes.
    /// </summary>
    long maxSizeOfFile = 3 * 1024 * 1000;

    public RegPhotosPage(RegPhotosViewModel viewModel)
    {
        ViewModel = viewModel;
        BindingContext = ViewModel;
        InitializeComponent();
        ViewModel.Initialize();
    }

    private async void Photo_Clicked(object sender, EventArgs e)
    {
        if (addingPic)
            return;

        try
        {
            addingPic = true;
            var bytes = await GetImage();
            if (bytes is null)
                return;

            ViewModel.AddPhoto(bytes, ViewModel.Photos.IndexOf((PhotoDto)((ImageButton)sender).BindingContext));
        }
        catch (Exception)
        {
            _ = DisplayAlert("Error", "Error while adding photo. Try again.", "Ok");
        }
        finally
        {
            addingPic = false;
        }
    }

    async Task<byte[]> GetImage()
    {
        if (MediaPicker.Default.IsCaptureSupported)
        {
            FileResult photo = await MediaPicker.Default.PickPhotoAsync(new MediaPickerOptions { Title = "Please pick a photo" });
            if (photo != null)
            {
                var bytes = File.ReadAllBytes(photo.FullPath);

                if (bytes.LongLength > maxSizeOfFile)
                {
                    _ = DisplayAlert("File too big", "Upload a picture which is less than 3 MB.", "Ok");
                    return null;
                }

                return bytes;
            }
        }
        return null;
    }

    private async void Upload_Clicked(object sender, EventArgs e)
    {
        if (await ViewModel.UploadPhotos())
        {
            _ = Shell.Current.GoToAsync("//RegVerificationDocPage");
        }
        else
        {
            _ = DisplayAlert("Error", "Error while uploading photos. Please try again.", "Ok");
        }
    }
}
