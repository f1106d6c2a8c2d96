/*
 * Code-behind for a page whose button pops it, then routes the app to the registration page.
 */
namespace DorneVik.Views;
using System;
using Microsoft.Maui.Controls;
public partial class TermsAndConditions : ContentPage
{
public TermsAndConditions()
{
InitializeComponent();
}

private async void Button_Clicked(object sender, EventArgs e)
{
await Navigation.PopAsync();
// The leading "//" makes this an absolute Shell route rather than one relative to the current
// page.
Shell.Current.GoToAsync("//RegistrationPage");
}
}
