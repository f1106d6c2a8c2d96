namespace DorneVik.Helpers
{
    public static class AppHelpers
    {
        /// <summary>
        /// Hands the list its items again once the page around it has been laid out, so that a list
        /// filled while its popup was opening shows them.
        /// </summary>
        public static async void ReloadDataAfterDelay(CollectionView collectionView)
        {
            await Task.Delay(250);
            var source = collectionView.ItemsSource;
            collectionView.ItemsSource = null;
            collectionView.ItemsSource = source;
        }
    }
}
