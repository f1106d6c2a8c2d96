/*
 * Code-behind for a registration step where the user picks an ID photo from the gallery, which is
 * passed to the view model and previewed, then uploaded before navigating to the logged-in page.
 * GetImage is a shared static helper that reads the picked file and rejects oversized ones.
 */
using DorneVik.ViewModels;
using DorneVik.Models.Helpers;


namespace DorneVik.Views;

public partial class RegVerificationDocPage : ContentPage
{
    /// <summary>
    /// Ignores repeated taps while a pick is in progress; the finally block clears it even on early
    /// return or error.
    /// </summary>
    bool addingPic = false;
    public RegDocVerificationViewModel ViewModel { get; }

    /// <summary>
    /// 3 * 1024 * 1000 gives 3,072,000 bytes.
    /// </summary>
    static long maxSizeOfFile = 3 * 1024 * 1000;

    public RegVerificationDocPage(RegDocVerificationViewModel viewModel)
	{
		ViewModel = viewModel;
		BindingContext = ViewModel;
		InitializeComponent();
    }

    private async void IdCard_Clicked(object sender, EventArgs e)
    {
        if (addingPic)
            return;

        try
        {
            addingPic = true;
            var bytes = await GetImage(this);
            // Null means the pick was cancelled or the file was too large.
            if (bytes is null)
                return;

            ViewModel.AddVerificationPhoto(bytes);
            // The factory makes a fresh MemoryStream over the same bytes each time the image
            // loads.
            IdCard.Source = ImageSource.FromStream(() => new MemoryStream(bytes));
        }
        catch (Exception)
        {
            this.DisplayAlert("Error", "Error while adding verification document. Try again.", "Ok");
        }
        finally
        {
            addingPic = false;
        }
    }

    internal static async Task<byte[]> GetImage(Page page)
    {
        // Picking from the gallery needs no capture support.
        FileResult photo = await MediaPicker.Default.PickPhotoAsync(new MediaPickerOptions { Title = "Please pick a photo" });
        if (photo != null)
        {
            var bytes = File.ReadAllBytes(photo.FullPath);

            // The comparison is strict, so a file of exactly 3,072,000 bytes is accepted.
            if (bytes.LongLength > maxSizeOfFile)
            {
                page.DisplayAlert("File too big", "Upload a picture which is less than 3 MB.", "Ok");
                return null;
            }

            return bytes;
        }
        return null;
    }

    private async void CompleteRegistration_Clicked(object sender, EventArgs e)
    {
        if (await ViewModel.UploadID())
        {
            // Not awaited, so navigation starts without waiting for this update to finish.
            BootstrapData.UpdateBootstrapValuesAsync();
            _ = Shell.Current.GoToAsync($"//LoggedInPage");
        }
        else
            this.DisplayAlert("Error", "Error while uploading photos. Please try again.", "Ok");
    }
}
