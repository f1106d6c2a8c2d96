/*
 * Code-behind for a MAUI page whose layout is declared in XAML.
 */
using Microsoft.Maui.Controls.Xaml;

using DorneVik.ViewModels;

namespace DorneVik.Views;



public partial class FullPhoto : ContentPage
{
    public FullPhoto()
	{
        // Builds the XAML-declared controls; named elements stay unset until this runs.
        InitializeComponent();
    }
}
