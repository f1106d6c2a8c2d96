/*
 * Title-bar view that shows a bindable text value and sends the user back to the main page when
 * its logout button is clicked.
 */
using System.ComponentModel;

namespace DorneVik.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RegTitleViewCtrl : ContentView
{
    /// <summary>
    /// Bindable Property for TextToShow
    /// </summary>
    public static readonly BindableProperty TextToShowProperty = BindableProperty.Create("TextToShow",
                                                                                          typeof(string),
                                                                                          typeof(ShellTitleViewCtrl),
                                                                                          null,
                                                                                          BindingMode.TwoWay);

    public RegTitleViewCtrl()
    {
        // The control is its own binding context, so bindings in its XAML read TextToShow
        // directly.
        BindingContext = this;

        InitializeComponent();
    }

    public string? TextToShow
    {
        // Reads the bindable property, so values set in code or by a binding appear here; it stays
        // null until one is set.
        get => (string?)GetValue(TextToShowProperty);
        set => SetValue(TextToShowProperty, value);
    }

    /// <summary>
    /// handles logout button clicked event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void logoutButton_Clicked(object sender, EventArgs e)
    {
        // The leading double slash makes the route absolute, so Shell replaces the current
        // navigation stack with MainPage.
        Shell.Current.GoToAsync("//MainPage");
    }
}
