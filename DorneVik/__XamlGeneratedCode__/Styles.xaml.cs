using Microsoft.Maui.Controls.Xaml;
namespace __XamlGeneratedCode__;
[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
public partial class __Type9A29257626B5D5C5 : global::Microsoft.Maui.Controls.ResourceDictionary
{
    /// <summary>
    /// Parameterless constructor so the resource dictionary can be created when the app loads its
    /// merged styles; all styles come from Styles.xaml, none are defined in code.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
    public __Type9A29257626B5D5C5()
    {
        // Must run before any lookup; until it runs the dictionary is empty and style keys will
        // not resolve.
        InitializeComponent();
    }
}
