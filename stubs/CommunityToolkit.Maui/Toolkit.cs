// Stand-in for the CommunityToolkit.Maui package, which NuGet does not serve here: the builder hook,
// toasts, the text validation behaviour and the byte array image converter that the app uses.
using System.Globalization;
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Core;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>The toolkit needs no set-up of its own here.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    /// <summary>A short message; here it is written to the console, where the host shows output.</summary>
    public class Toast : IToast
    {
        public string Text { get; private init; }
        public ToastDuration Duration { get; private init; }
        public double TextSize { get; private init; }

        public static IToast Make(string text, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast { Text = text, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine($"[toast] {Text}");
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    [Flags]
    public enum ValidationFlags
    {
        None = 0,
        ValidateOnAttaching = 1,
        ValidateOnValueChanged = 8
    }

    /// <summary>
    /// Checks the text of the input it is attached to: its length within MinimumLength and
    /// MaximumLength and, when RegexPattern is set, a match of it. IsNotValid holds the result.
    /// </summary>
    public class TextValidationBehavior : Behavior<InputView>
    {
        InputView view;

        public ValidationFlags Flags { get; set; }
        public string RegexPattern { get; set; }
        public int MinimumLength { get; set; }
        public int MaximumLength { get; set; } = int.MaxValue;
        public bool IsValid { get; private set; }
        public bool IsNotValid => !IsValid;

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            bindable.TextChanged += OnTextChanged;
            if (Flags.HasFlag(ValidationFlags.ValidateOnAttaching)) Validate();
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (Flags.HasFlag(ValidationFlags.ValidateOnValueChanged)) Validate();
        }

        void Validate()
        {
            var text = view?.Text ?? string.Empty;
            IsValid = text.Length >= MinimumLength && text.Length <= MaximumLength
                      && (string.IsNullOrEmpty(RegexPattern) || Regex.IsMatch(text, RegexPattern));
        }
    }
}

namespace CommunityToolkit.Maui.Converters
{
    /// <summary>Shows image bytes as an image; no bytes, no image.</summary>
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is byte[] bytes && bytes.Length > 0 ? ImageSource.FromStream(() => new MemoryStream(bytes)) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
