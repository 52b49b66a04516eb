/*
 * WPF application that, on construction, creates an AppExceptionHandler for itself and keeps it in
 * a readonly field.
 */
using ElleVo.AppCore;
using System.Windows;

namespace NavView
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private readonly AppExceptionHandler appExceptionHandler;

        public App()
        {
            appExceptionHandler = new AppExceptionHandler(this);
        }
    }
}
