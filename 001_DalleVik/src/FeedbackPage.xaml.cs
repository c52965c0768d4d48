/*
 * Code-behind for the feedback page; its XAML is loaded at runtime rather than compiled ahead.
 */
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalleVik
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class FeedbackPage : BaseContentPage
    {
        public FeedbackPage()
        {
            this.InitializeComponent();
        }
    }
}
