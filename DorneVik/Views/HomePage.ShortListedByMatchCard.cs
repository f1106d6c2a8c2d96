/*
 * Builds in code the visual tree for one shortlisted-profile card: a 160x160 frame holding a
 * photo, with a translucent black band across its lower 120 units that carries white labels. The
 * labels show the member id, age and height, plus five profile fields. LoadDataTemplate assembles
 * the tree, using CreateDetailRow for each one-label field row and FindResource for styles and the
 * converter. The bindings set no source, so their values come from the binding context the card
 * inherits.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace DorneVik.Views;

public partial class HomePage
{
	private sealed partial class ShortListedByMatchCard
	{
		internal object LoadDataTemplate()
		{
			var card = new Grid();
			var frame = new Frame
			{
				BorderColor = Colors.Grey,
				WidthRequest = 160d,
				HeightRequest = 160d,
				Margin = new Thickness(5d),
				Padding = new Thickness(0d)
			};

			var content = new Grid();
			var tap = new TapGestureRecognizer();
			// The handler on root goes on the inner grid, not the frame.
			tap.Tapped += root.Shortlisted_Tapped;
			content.GestureRecognizers.Add(tap);

			var photo = new Image
			{
				Source = ImageSource.FromFile("person.png"),
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			// The photo is added before the overlay, so the overlay, sharing the same grid cell,
			// draws on top of it.
			content.Children.Add(photo);

			var overlay = new Grid
			{
				VerticalOptions = LayoutOptions.End,
				HeightRequest = 120d
			};
			var shade = new Rectangle
			{
				BackgroundColor = Colors.Black,
				Opacity = 0.7d,
				Aspect = Stretch.Fill,
				VerticalOptions = LayoutOptions.End,
				HeightRequest = 120d,
				HorizontalOptions = LayoutOptions.Center
			};
			// The shade goes in first so the details stack, added later to the same cell, sits
			// above it.
			overlay.Children.Add(shade);

			var details = new VerticalStackLayout
			{
				Margin = new Thickness(3d, 0d, 0d, 0d),
				HeightRequest = 120d,
				VerticalOptions = LayoutOptions.Start
			};

			var headerRow = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.Center };

			var memberIdLabel = new Label();
			// If "encoderConv" is not found, FindResource returns null, and the binding then runs
			// with no converter.
			memberIdLabel.SetBinding(Label.TextProperty, new Binding("MemberId", converter: (IValueConverter)FindResource("encoderConv")));
			memberIdLabel.Style = (Style)FindResource("ProfileLabel");
			memberIdLabel.TextColor = Colors.White;
			memberIdLabel.FontAttributes = FontAttributes.Bold;
			headerRow.Children.Add(memberIdLabel);

			var ageLabel = new Label();
			// An Age of 28 shows as ", 28 Yrs", following the member id on the same row.
			ageLabel.SetBinding(Label.TextProperty, new Binding("Age", stringFormat: ", {0} Yrs"));
			ageLabel.TextColor = Colors.White;
			ageLabel.VerticalTextAlignment = TextAlignment.Center;
			ageLabel.HorizontalOptions = LayoutOptions.Center;
			headerRow.Children.Add(ageLabel);

			var heightLabel = new Label();
			heightLabel.SetBinding(Label.TextProperty, new Binding("Height", stringFormat: ", {0}"));
			heightLabel.Style = (Style)FindResource("ProfileLabel");
			heightLabel.TextColor = Colors.White;
			heightLabel.VerticalTextAlignment = TextAlignment.Center;
			heightLabel.HorizontalOptions = LayoutOptions.Center;
			headerRow.Children.Add(heightLabel);

			details.Children.Add(headerRow);
			// The rows stack beneath the header in the order added.
			details.Children.Add(CreateDetailRow("Caste"));
			details.Children.Add(CreateDetailRow("MaritalStatus"));
			details.Children.Add(CreateDetailRow("AnnualIncome"));
			details.Children.Add(CreateDetailRow("Education"));
			details.Children.Add(CreateDetailRow("Occupation"));

			overlay.Children.Add(details);
			content.Children.Add(overlay);
			frame.Content = content;
			card.Children.Add(frame);
			return card;
		}

		private HorizontalStackLayout CreateDetailRow(string path)
		{
			var row = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.Center };
			var label = new Label();
			label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: "{0}"));
			label.Style = (Style)FindResource("ProfileLabel");
			label.TextColor = Colors.White;
			row.Children.Add(label);
			return row;
		}

		private object FindResource(string key)
		{
			// The page's resources are searched before the application's, so a page-level key
			// wins. Null comes back when neither has the key or no application exists.
			if (root.Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
