/*
 * Title-bar view that binds to itself so its XAML can show TextToShow and run LogoutCommand, which
 * clears secure storage, broadcasts "Logoff" and navigates to the main page.
 */
using CommunityToolkit.Mvvm.Input;
namespace DorneVik.Views;

public partial class ShellTitleViewCtrl : ContentView
{
	public RelayCommand LogoutCommand {get; set;}
	public ShellTitleViewCtrl()
	{
    LogoutCommand = new RelayCommand(TapGestureRecognizer_Tapped);
		BindingContext = this;
		InitializeComponent();
	}

	private void TapGestureRecognizer_Tapped()
	{
		// RemoveAll clears every stored entry, not only login ones.
		SecureStorage.Default.RemoveAll();
		MessagingCenter.Send(this,"Logoff");
		Shell.Current.GoToAsync("//MainPage");
	}

	public static readonly BindableProperty TextToShowProperty =
			BindableProperty.Create(nameof(TextToShow), typeof(string), typeof(ShellTitleViewCtrl), defaultBindingMode: BindingMode.TwoWay);

	public string TextToShow
	{
		get => (string)GetValue(TextToShowProperty);
		set => SetValue(TextToShowProperty, value);
	}

}
