/*
 * Backs a MAUI resource dictionary whose XAML is compiled at build time and loaded on
 * construction.
 */
using Microsoft.Maui.Controls.Xaml;
namespace DorneVik.Resources.Styles;
[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class Styles : global::Microsoft.Maui.Controls.ResourceDictionary
{
    public Styles()
    {
        // Fills this dictionary with the entries declared in its compiled XAML.
        InitializeComponent();
    }
}
