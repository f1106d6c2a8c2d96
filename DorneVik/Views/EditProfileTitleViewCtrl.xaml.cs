/*
 * Shows a bindable line of text and offers a command that sends the app's Shell to the
 * ManageMembership route, with the view acting as its own binding context.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics.Text;


namespace DorneVik.Views;

public partial class EditProfileTitleViewCtrl : ContentView
{

    public static readonly BindableProperty TextToShowProperty = BindableProperty.Create(nameof(TextToShow), typeof(string), typeof(EditProfileTitleViewCtrl), null, BindingMode.TwoWay);
    public static readonly BindableProperty ServiceProviderProperty = BindableProperty.Create(nameof(ServiceProvider), typeof(IServiceProvider), typeof(EditProfileTitleViewCtrl), null, BindingMode.TwoWay);

    public RelayCommand UnregisterCommand { get; set; }

    public EditProfileTitleViewCtrl()
    {
        // Created before InitializeComponent, so XAML bindings to the command find it already set.
        UnregisterCommand = new RelayCommand(TapGestureRecognizer_Tapped);
        // Bindings inside this view then resolve against its own properties, not an inherited
        // parent context.
        BindingContext = this;
        InitializeComponent();

    }

    private void TapGestureRecognizer_Tapped()
    {
        // The leading "//" makes this an absolute Shell route.
        Shell.Current.GoToAsync("//ManageMembership");
    }


    public string TextToShow
    {
        get => (string)GetValue(TextToShowProperty);
        set => SetValue(TextToShowProperty, value);
    }

    public IServiceProvider ServiceProvider
    {
        get => (IServiceProvider)GetValue(ServiceProviderProperty);
        set => SetValue(ServiceProviderProperty, value);
    }

}
