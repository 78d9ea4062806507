/*
 * Defines the WPF application class, whose startup override contains no statements.
 */
using System.Windows;
using Evnonex.WiX.PatchCreator.Controls;


namespace Evnonex.WiX.PatchCreator
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
        }
    }
}
