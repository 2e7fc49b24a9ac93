// Generated from App.xaml, as Silverlight's build does.
using System;
using System.Windows;

namespace FlickrSlideShow
{
    public partial class App
    {
        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("/FlickrSlideShow;component/App.xaml", UriKind.Relative));
        }
    }
}
