/*
 * Declares an observable view model with no properties, commands or constructor logic.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DorneVik.Models.Helpers;
using DorneVik.Models;

namespace DorneVik.ViewModels
{
    public class MainPageViewModel : ObservableObject
    {
        public MainPageViewModel()
        {
        }
    }
}
