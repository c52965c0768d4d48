/*
 * Supplies the Android side of the shared AdView element: the first time a native view is needed,
 * it builds a Google Mobile Ads banner, starts loading an ad with a default request and hands the
 * banner to Xamarin.Forms as the native control.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Gms.Ads;
using DalleVik;
using DalleVik.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DalleVik.AdView), typeof(AdViewRenderer))]
namespace DalleVik.Droid
{
    public class AdViewRenderer : ViewRenderer<AdView, Android.Gms.Ads.AdView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<AdView> e)
        {
            base.OnElementChanged(e);
            // Control is null only until SetNativeControl has run, so a renderer that is reused
            // for another element keeps its banner and does not ask for another ad.
            if (Control == null)
            {
                var adView = new Android.Gms.Ads.AdView(Forms.Context);
                adView.AdSize = AdSize.Banner;
                adView.AdUnitId = "YOUR_ADMOB_AD_UNIT_ID";

                var adParam = new AdRequest.Builder();

                adView.LoadAd(adParam.Build());
                SetNativeControl(adView);
            }
        }
    }
}
