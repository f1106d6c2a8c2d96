/*
 * Builds in code the visual tree for one viewed-profile card: a gray bordered box whose grid shows
 * the first photo on the left and bound profile details on the right, with taps sent to the page's
 * Viewed_Tapped handler. Styles and converters are looked up by key, checking the page's resources
 * first and then the application's. The returned card holds no data itself; its bindings resolve
 * against whatever binding context it is later given.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using DorneVik.Converters;
using DorneVik.Interfaces;
using DorneVik.Models;

namespace DorneVik.Views;

public partial class HomePage : ContentPage
{
    private sealed partial class ViewedMatchCard
    {
        internal object LoadDataTemplate()
        {
            object FindResource(string key)
            {
                // When both dictionaries hold the same key, the page's entry is used. A key found
                // in neither returns null, so the casts at the call sites yield a null style or
                // converter instead of throwing.
                if (root.Resources.TryGetValue(key, out object value))
                    return value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }

            // Looked up once and shared by every label this card creates.
            Style profileLabelStyle = (Style)FindResource("ProfileLabel");

            Label CreateProfileLabel(string path, string stringFormat)
            {
                Label label = new Label();
                // For example, Age 29 with the format ", {0} Yrs" shows ", 29 Yrs", so the value
                // reads as a continuation of the text before it in the row.
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
                label.Style = profileLabelStyle;
                return label;
            }

            HorizontalStackLayout CreateRow(params Label[] labels)
            {
                HorizontalStackLayout row = new HorizontalStackLayout
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                foreach (Label label in labels)
                    row.Children.Add(label);
                return row;
            }

            Border border = new Border
            {
                Stroke = Brush.Gray,
                WidthRequest = 320.0,
                HeightRequest = 160.0,
                Padding = new Thickness(3.0)
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += new EventHandler<TappedEventArgs>(root.Viewed_Tapped);
            // The columns split 0.5 to 0.6 star, so the photo gets 5/11 of the width and the
            // details 6/11.
            Grid grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(new RowDefinition[1]
                {
                    new RowDefinition(new GridLength(250.0))
                }),
                ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition[2]
                {
                    new ColumnDefinition(new GridLength(0.5, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(0.6, GridUnitType.Star))
                })
            };
            // The recognizer sits on the grid, so a tap on either the photo or the details raises
            // the handler.
            grid.GestureRecognizers.Add(tapGestureRecognizer);

            Microsoft.Maui.Controls.Image image = new Microsoft.Maui.Controls.Image
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 160.0,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            // The bound path is the bytes of the first photo, which the converter turns into an
            // image source.
            image.SetBinding(Microsoft.Maui.Controls.Image.SourceProperty,
                new Binding("Photos[0].ImageBytes", BindingMode.OneWay, (IValueConverter)FindResource("ByteArrayToImageSourceConverter")));
            grid.Children.Add(image);

            Grid detailsGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 160.0
            };
            // Puts the details in the second column; the image stays in the default column 0.
            Grid.SetColumn(detailsGrid, 1);

            VerticalStackLayout verticalStackLayout = new VerticalStackLayout
            {
                Margin = new Thickness(3.0, 0.0, 0.0, 0.0)
            };

            Label memberIdLabel = new Label();
            memberIdLabel.SetBinding(Label.TextProperty,
                new Binding("MemberId", converter: (IValueConverter)FindResource("encoderConv")));
            memberIdLabel.Style = profileLabelStyle;
            memberIdLabel.FontFamily = "MontserratSemibold";

            // The leading commas in the age and height formats separate them from the member id on
            // this shared row.
            verticalStackLayout.Children.Add(CreateRow(
                memberIdLabel,
                CreateProfileLabel("Age", ", {0} Yrs"),
                CreateProfileLabel("Height", ", {0}")));
            // Each remaining field gets its own centered row and is shown unchanged by the plain
            // "{0}" format.
            verticalStackLayout.Children.Add(CreateRow(CreateProfileLabel("Caste", "{0}")));
            verticalStackLayout.Children.Add(CreateRow(CreateProfileLabel("MaritalStatus", "{0}")));
            verticalStackLayout.Children.Add(CreateRow(CreateProfileLabel("AnnualIncome", "{0}")));
            verticalStackLayout.Children.Add(CreateRow(CreateProfileLabel("Education", "{0}")));
            verticalStackLayout.Children.Add(CreateRow(CreateProfileLabel("Occupation", "{0}")));

            detailsGrid.Children.Add(verticalStackLayout);
            grid.Children.Add(detailsGrid);
            // The border is the root of the tree returned to the caller.
            border.Content = grid;
            return border;
        }
    }
}
