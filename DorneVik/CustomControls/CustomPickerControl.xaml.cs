/*
 * Shows a popup list of items taken from an enumerable, with an optional text search, and returns
 * the tapped item to whoever awaited the popup. The constructor copies the source, template and
 * member names onto the page, keeps a separate reference to the full source for filtering, and
 * hooks the list's selection event. Each row label's text is read from the item by reflection,
 * using DisplayMember. Typing in the search box replaces the list's items with a filtered list
 * built from the kept source. An empty-results element is shown whenever that list has no items.
 */
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using MauiPopup.Views;
using DorneVik.Helpers;
using Microsoft.Maui.Platform;


namespace DorneVik.CustomControls;


public partial class CustomPickerControl : BasePopupPage
{
    public static readonly BindableProperty SelectedItemProperty =
   BindableProperty.Create(
       nameof(SelectedItem),
       typeof(object),
       typeof(CustomPickerControl),
       defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty ItemSourceProperty =
   BindableProperty.Create(
       nameof(ItemSource),
       typeof(IEnumerable),
       typeof(CustomPickerControl),
       defaultBindingMode: BindingMode.OneWay, propertyChanged: ItemsourceChangedHandler);

    public object SelectedItem
    {
        get { return GetValue(SelectedItemProperty); }
        set { SetValue(SelectedItemProperty, value); }
    }
    public IEnumerable ItemSource
    {
        get { return (IEnumerable)GetValue(ItemSourceProperty); }
        set { SetValue(ItemSourceProperty, value); }
    }
    /// <summary>
    /// Only a null source is acted on: it collapses the list to zero height, while a non-null
    /// source leaves the height as it was.
    /// </summary>
    static void ItemsourceChangedHandler(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is CustomPickerControl control)
        {
            if (control.ItemSource == null)
                control.pickerCollection.HeightRequest = 0;
        }
    }

    public DataTemplate ItemTemplate { get; set; }

    public string DisplayMember { get; set; }

    public string DisplayTitle { get; set; }

    public string SearchMember { get; set; }
    public double PickerHeight { get; set; }

    public bool EnableSearch { get; set; }
    public CustomPickerControl()
    {
       
        InitializeComponent();
    }

    /// <summary>
    /// Everything beyond the size sits behind the null check, so a null source leaves no template,
    /// member names or selection handler on the page.
    /// </summary>
    public CustomPickerControl(System.Collections.IEnumerable itemSource, DataTemplate itemTemplate, string _displayTitle,
        string displayMember, string SearchBinding, double pickerHeight, bool _enableSearch=false)
    {
        InitializeComponent();
        // The popup spans the main page's width less 20 units and takes the requested picker
        // height.
        Width = Application.Current.MainPage.Width - 20;
        Height = pickerHeight;
        if (itemSource != null)
        {
            // Kept apart from the list's ItemsSource, which search replaces with filtered lists,
            // so every search starts again from the full source.
            itemPrivateSource = itemSource;
            this.ItemSource = itemSource;
            this.ItemTemplate = itemTemplate;
            this.DisplayMember = displayMember;
            this.DisplayTitle = _displayTitle;
            this.PickerHeight = pickerHeight;
            this.pickerCollection.SelectionChanged += PickerListView_SelectionChanged;
            this.pickerCollection.ItemTemplate = itemTemplate;
            this.SearchMember = SearchBinding;
            this.EnableSearch = _enableSearch;
            // The empty-results element is visible exactly when the list's ItemsSource reports a
            // Count of 0, through the converter below.
            missingItem.SetBinding(IsVisibleProperty, new Binding() { Source = pickerCollection,  Path = nameof(CollectionView.ItemsSource) + ".Count", Converter = new CollectionCountTrigger() });
            AppHelpers.ReloadDataAfterDelay(pickerCollection);

        }
    }

    /// <summary>
    /// Hiding the popup with the item resolves the awaited DisplayPopup call with that item, so one
    /// tap both selects and closes.
    /// </summary>
    private void PickerListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection.Count > 0)
        {
            var selectedItem = e.CurrentSelection.FirstOrDefault();
            if (selectedItem != null)
            {
                this.SelectedItem = selectedItem;
                MauiPopup.PopupAction.HidePopup(selectedItem);
            }
        }
    }

    /// <summary>
    /// With DisplayMember set, a name that matches no property falls back to Name; with
    /// DisplayMember empty, the label gets empty text. Any exception leaves the text as it was.
    /// </summary>
    private void Label_BindingContextChanged(object sender, EventArgs e)
    {
        if (sender is Label control)
        {
            if (control.BindingContext == null) return;

            var pickerSource = control.BindingContext;
            try
            {
                string? displayValue = string.Empty;
                if (!string.IsNullOrEmpty(DisplayMember))
                {
                    var property = pickerSource.GetType().GetProperty(DisplayMember);
                    if (property != null)
                    {
                        displayValue = property.GetValue(pickerSource, null)?.ToString();
                    }
                    else
                    {
                        displayValue = pickerSource.GetType().GetProperty("Name")?.GetValue(pickerSource, null)?.ToString();
                    }
                }
                control.Text = displayValue;
            }
            catch (Exception ex) { }
        }
    }
    private System.Collections.IEnumerable itemPrivateSource { get; set; }
    /// <summary>
    /// Hiding the search bar clears the text, which raises TextChanged; the empty pattern then
    /// matches every item and restores the full list.
    /// </summary>
    private void ImgButtonSearch_Clicked(object sender, EventArgs e)
    {
        srcName.IsVisible = !srcName.IsVisible;
        if (srcName.IsVisible)
            srcName.Focus();
        else {
            txtName.Text = string.Empty;
            srcName.Unfocus();
        }
    }
    private void txtName_TextChanged(object sender, TextChangedEventArgs e)
    {
        pickerCollection.ItemsSource = null;
        // Escaping makes typed text match literally, and lowercasing both sides makes it
        // case-insensitive: "a.b" matches only values containing "a.b", and "AB" matches "cable".
        var searchPattern = Regex.Escape(txtName.Text.ToLower());
        // SearchMember wins when set; otherwise DisplayMember is searched. An item lacking that
        // property or holding a null value is searched as empty text.
        if (!string.IsNullOrEmpty(this.SearchMember))
            pickerCollection.ItemsSource = itemPrivateSource.Cast<object>().ToList().Where(x => Regex.IsMatch(x.GetType().GetProperty(this.SearchMember)?.GetValue(x)?.ToString().ToLower() ?? string.Empty, searchPattern)).ToList();
        else
            pickerCollection.ItemsSource = itemPrivateSource.Cast<object>().ToList().Where(x => Regex.IsMatch(x.GetType().GetProperty(this.DisplayMember)?.GetValue(x)?.ToString().ToLower() ?? string.Empty, searchPattern)).ToList();
    }
}
/// <summary>
/// Turns a count into visibility: 0 gives true, and any other count gives false.
/// </summary>
public class CollectionCountTrigger : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var lstCount = (int)value;
        if (lstCount == 0)
        {
            return true;
        }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
