/*
 * Lets the member fill photo slots one tap at a time and upload them. A flag keeps a second tap
 * from opening another picker while one is open. After a successful upload the page moves on to
 * the verification document step.
 */
using DorneVik.Models;
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class RegPhotosPage : ContentPage
{
    /// <summary>
    /// Set while a pick is in progress; a tap in that time returns at once.
    /// </summary>
    bool addingPic = false;
    public RegPhotosViewModel ViewModel { get; }

    public RegPhotosPage(RegPhotosViewModel viewModel)
    {
        ViewModel = viewModel;
        BindingContext = ViewModel;
        InitializeComponent();
        // Runs once per page instance; since the page is transient, each resolve starts with fresh
        // slots.
        ViewModel.Initialize();
    }

    private async void Photo_Clicked(object sender, EventArgs e)
    {
        if (addingPic)
            return;

        try
        {
            addingPic = true;
            // Picked with the verification document's size rule.
            var bytes = await RegVerificationDocPage.GetImage(this);
            if (bytes is null)
                return;

            // The tapped button's BindingContext is the PhotoDto of its slot, so its index tells
            // AddPhoto which slot to fill.
            ViewModel.AddPhoto(bytes, ViewModel.Photos.IndexOf((PhotoDto)((ImageButton)sender).BindingContext));
        }
        catch (Exception)
        {
            _ = DisplayAlert("Error", "Error while adding photo. Try again.", "Ok");
        }
        finally
        {
            // Reset even when the picker returns no bytes, so the next tap works.
            addingPic = false;
        }
    }

    private async void Upload_Clicked(object sender, EventArgs e)
    {
        if (await ViewModel.UploadPhotos())
        {
            // Moves on only when the upload reports success; on failure the member stays here with
            // the photos kept.
            _ = Shell.Current.GoToAsync("//RegVerificationDocPage");
        }
        else
        {
            _ = DisplayAlert("Error", "Error while uploading photos. Please try again.", "Ok");
        }
    }
}
