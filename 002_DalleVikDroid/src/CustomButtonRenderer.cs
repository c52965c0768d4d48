/*
 * Replaces the stock Button renderer for every Button in the app, so that a FontFamily set on a
 * button is loaded as a font file from the Android assets.
 */
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DalleVik;
using DalleVik.Droid;

[assembly: ExportRenderer(typeof(Button), typeof(CustomButtonRenderer))]
namespace DalleVik.Droid
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            var textView = Control;
            if (textView != null)
            {
                if (e.NewElement != null)
                {
                    if (e.NewElement.FontFamily != null)
                    {
                        // The family name is trimmed, lower-cased and given a .ttf suffix, so "
                        // OpenSans-Bold " loads the asset opensans-bold.ttf; a null FontFamily
                        // leaves the platform's default typeface.
                        var titleFont = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, e.NewElement.FontFamily.Trim().ToLower() + ".ttf");
                        textView.Typeface = titleFont;
                    }
                }
            }
        }
    }
}
