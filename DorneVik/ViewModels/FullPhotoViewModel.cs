using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using DorneVik.Models;

namespace DorneVik.ViewModels
{
    /// <summary>
    /// The photos FullPhoto shows full size.
    /// </summary>
    public partial class FullPhotoViewModel : ObservableObject
    {
        [ObservableProperty]
        ObservableCollection<PhotoDto> imgSrcs;
    }
}
