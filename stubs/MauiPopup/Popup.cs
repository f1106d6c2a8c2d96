// Stand-in for the MauiPopup package, which NuGet does not serve here: a popup is a page shown
// modally over the current one; DisplayPopup completes with the item ClosePopup or HidePopup hands on.
using MauiPopup.Views;

namespace MauiPopup.Views
{
    /// <summary>A page shown as a popup, with a size and a place on the screen of its own.</summary>
    public class BasePopupPage : ContentPage
    {
        public new double Width { get; set; }
        public new double Height { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
    }
}

namespace MauiPopup
{
    public static class PopupAction
    {
        static readonly Stack<(BasePopupPage Page, Action<object> Complete)> open = new();

        public static async Task<T> DisplayPopup<T>(BasePopupPage page)
        {
            var result = new TaskCompletionSource<object>();
            lock (open) open.Push((page, value => result.TrySetResult(value)));
            await Application.Current.Windows[0].Page.Navigation.PushModalAsync(page);
            var value = await result.Task;
            return value is T item ? item : default;
        }

        public static Task ClosePopup(object result = null) => HidePopup(result);

        /// <summary>Closes the newest popup and hands the item to the one awaiting it.</summary>
        public static async Task HidePopup(object result = null)
        {
            (BasePopupPage Page, Action<object> Complete) top;
            lock (open)
            {
                if (open.Count == 0) return;
                top = open.Pop();
            }
            var navigation = Application.Current.Windows[0].Page.Navigation;
            if (navigation.ModalStack.Contains(top.Page)) await navigation.PopModalAsync();
            top.Complete(result);
        }
    }
}
