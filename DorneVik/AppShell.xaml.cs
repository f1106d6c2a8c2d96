/*
 * Shell whose navigation comes from XAML; the constructor only loads that markup.
 */
using DorneVik.Views;

namespace DorneVik;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
