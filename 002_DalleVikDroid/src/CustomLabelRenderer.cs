/*
 * Replaces the stock Label renderer for every Label in the app, so that a FontFamily set on a
 * label is loaded as a font file from the Android assets.
 */
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DalleVik;
using DalleVik.Droid;

[assembly: ExportRenderer(typeof(Label), typeof(CustomLabelRenderer))]
namespace DalleVik.Droid
{
    public class CustomLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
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
                        // Lato " loads lato.ttf; with a null FontFamily the default typeface
                        // stays.
                        var titleFont = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, e.NewElement.FontFamily.Trim().ToLower() + ".ttf");
                        textView.Typeface = titleFont;
                    }

                }
            }
        }
    }
}
