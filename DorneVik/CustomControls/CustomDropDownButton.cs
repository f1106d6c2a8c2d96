using System.Reflection;
#if ANDROID
using Java.Security;
#endif
using Microsoft.Maui.Platform;


namespace DorneVik.CustomControls;

public partial class CustomDropDownButton : Border
{
    public static readonly BindableProperty ItemSourceProperty =
    BindableProperty.Create(
        nameof(ItemSource),
        typeof(System.Collections.IEnumerable),
        typeof(CustomDropDownButton),
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: ItemsourceChangedHandler);

    private bool popupOpen;

    /// <summary>
    /// Any new source, including null, resets the label to the placeholder, while SelectedItem
    /// keeps its old value.
    /// </summary>
    private static void ItemsourceChangedHandler(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is CustomDropDownButton control)
        {
            control.selectionLabel.Text = "Select";
        }
    }

    public System.Collections.IEnumerable ItemSource
    {
        get { return (System.Collections.IEnumerable)GetValue(ItemSourceProperty); }
        set { SetValue(ItemSourceProperty, value); }
    }
    public static readonly BindableProperty SelectedItemProperty =
   BindableProperty.Create(
       nameof(SelectedItem),
       typeof(object),
       typeof(CustomDropDownButton),
       defaultBindingMode: BindingMode.TwoWay,
       propertyChanged: SelecteditemChanged);
    private static void SelecteditemChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is CustomDropDownButton control)
        {
            // A null selection never clears the label; it keeps the previous text.
            if (newValue != null)
            {
                try
                {
                    string? displayValue = string.Empty;
                    if (!string.IsNullOrEmpty(control.DisplayMember))
                    {
                        // DisplayMember is read by reflection; an unknown name leaves the label
                        // empty rather than falling back to Name.
                        var property = newValue.GetType().GetProperty(control.DisplayMember);
                        if (property != null)
                        {
                            displayValue = property.GetValue(newValue, null).ToString();
                        }
                    }
                    else
                    {
                        // Without DisplayMember the item must expose Name; a missing or null value
                        // throws and the catch leaves the label as it was.
                        displayValue = newValue.GetType().GetProperty("Name").GetValue(newValue, null).ToString();
                    }
                    control.selectionLabel.Text = displayValue;
                }
                catch (Exception ex) { }
            }
        }
    }
    public object SelectedItem
    {
        get { return GetValue(SelectedItemProperty); }
        set { SetValue(SelectedItemProperty, value); }
    }
    public DataTemplate ItemTemplate { get; set; }

    public double PickerHeight { get; set; }

    public string DisplayMember { get; set; }

    public string DisplayTitle { get; set; }
    public string SearchMember { get; set; }

    public bool EnableSearch { get; set; }

    public CustomDropDownButton()
    {
        InitializeComponent();
    }


    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
#if ANDROID
        var context = Android.App.Application.Context;
        var inputMethodManager = context.GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
        if (inputMethodManager != null)
        {
            // CurrentFocus may be null, in which case a null window token is passed on.
            var windowToken = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus?.WindowToken;
            inputMethodManager.HideSoftInputFromWindow(windowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }
#endif
        // A null source or an already open popup ends the tap here, so repeated taps cannot stack
        // popups; the keyboard is still hidden first.
        if (ItemSource == null || popupOpen)
        {
            return;
        }
        try
        {
            popupOpen = true;
            // Awaits the popup, which resolves with the tapped item; a null result leaves the
            // current selection unchanged.
            var selectedItem = await MauiPopup.PopupAction.DisplayPopup<object>(new CustomPickerControl(ItemSource, ItemTemplate, DisplayTitle, DisplayMember, SearchMember, PickerHeight));
            if (selectedItem != null)
                this.SelectedItem = selectedItem;
        }
        finally
        {
            // Reset in finally so an exception from the popup does not leave the field refusing
            // every later tap.
            popupOpen = false;
        }

    }
}
