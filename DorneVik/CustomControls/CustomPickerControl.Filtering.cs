namespace DorneVik.CustomControls
{
#if ANDROID
	using Android.Views;
	using Android.Views.InputMethods;
#endif
	using MauiPopup;
	using MauiPopup.Views;
	using System;
	using System.Collections;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Reflection;
	using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;
    using Microsoft.Maui.Controls.Shapes;
    using Microsoft.Maui.Graphics;
    using Microsoft.Maui.Storage;

	public partial class CustomPickerControl : BasePopupPage
	{
		private IEnumerable originalSource;

		private ObservableCollection<object> filteredSource;

		private string displayMember;
		public CustomPickerControl(IEnumerable itemSource, DataTemplate dataTemplate, string title, string displayMember,string searchMember,double height=300)
		{
			InitializeComponent();
			// The list is filled from a copy so filtering can clear and refill it while
			// originalSource stays untouched for restoring.
			this.filteredSource = new ObservableCollection<object>(itemSource.Cast<object>());
			this.displayMember = displayMember;
			this.originalSource = itemSource;
			this.pickerCollection.ItemsSource = this.filteredSource;
			this.pickerCollection.ItemTemplate = dataTemplate;
            dropDownTitle.Text = title;
            this.SearchMember = searchMember;
            this.pickerCollection.HeightRequest = height;
        }

		private void pickerCollection_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Closing the popup hands the picked item back to the caller; the first selected item
			// is the result.
			PopupAction.ClosePopup(e.CurrentSelection.FirstOrDefault() ?? default);
		}
		private void BasePopupPage_Disappearing(object sender, EventArgs e)
		{
			// Hides the soft keyboard left open by the search bar once the popup goes away.
#if ANDROID
			InputMethodManager imm = (InputMethodManager)Microsoft.Maui.MauiApplication.Current.GetSystemService(Android.Content.Context.InputMethodService);
			if (imm != null)
			{
				Android.OS.IBinder token = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.CurrentFocus?.WindowToken;
				imm.HideSoftInputFromWindow(token, 0);
			}
#endif
		}

		/// <summary>
		/// Empty text restores every item; otherwise items are matched by the search member,
		/// falling back to the display member.
		/// </summary>
		private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.NewTextValue))
			{
				this.filteredSource.Clear();
				foreach (var item in this.originalSource)
				{
					this.filteredSource.Add(item);
				}
			}
			else if (!string.IsNullOrEmpty(this.SearchMember) || !string.IsNullOrEmpty(this.displayMember))
			{
				// SearchMember wins when both are set; with neither set, typed text leaves the
				// list unchanged.
				var filtertingMember = !string.IsNullOrEmpty(this.SearchMember) ? this.SearchMember : this.displayMember;
				this.filteredSource.Clear();
				foreach (var item in this.originalSource)
				{
					// The property is looked up by name on each item's own type, so mixed item
					// types are matched one by one.
					PropertyInfo? prop = item.GetType().GetProperty(filtertingMember);
					var value = prop?.GetValue(item);
					// Matching is a case-insensitive substring test on the property's string form;
					// an item without the property or with a null value does not match.
					if (value?.ToString()?.Contains(e.NewTextValue, StringComparison.OrdinalIgnoreCase) == true)
					{
						this.filteredSource.Add(item);
					}
				}
			}
		}
	}
}
