using Xamarin.Forms.Xaml;

// Pages are compiled at build time; the pages marked Skip are parsed when they are created.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
