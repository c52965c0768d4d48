/*
 * Restyles every Entry on Android. The underline background and the hint text both take the
 * element's TextColor, and the text is drawn at a fixed size in one bundled font.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Text.Method;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Widget;
using Android.Content;
using DalleVik.Droid;


[assembly: ExportRenderer(typeof(Entry), typeof(CustomEntryRenderer))]

namespace DalleVik.Droid
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // The styling runs only when both the native EditText and the new element exist,
            // because it reads TextColor from the element and writes to the control.
            if (Control != null && e.NewElement != null)
            {
                // StrokeColor
                Control.Background.SetColorFilter(e.NewElement.TextColor.ToAndroid(), PorterDuff.Mode.SrcAtop);

                // Color
                Control.SetHintTextColor(e.NewElement.TextColor.ToAndroid());
                // Android TextView sizes are in scaled pixels, so 12 follows the user's font-size
                // setting; it replaces the size the base renderer applied from the Entry.
                Control.TextSize = 12;
                // The font file name is fixed here, unlike in the Label and Button renderers, so
                // the Entry's FontFamily is never read.
                Typeface titleFont = Typeface.CreateFromAsset(Forms.Context.Assets, "opensans-semibold.ttf");
                Control.Typeface = titleFont;
            }
        }


    }
}
