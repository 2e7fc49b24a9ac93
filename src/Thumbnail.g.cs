// Generated from Thumbnail.xaml, as Silverlight's build does.
using System;
using System.Windows;
using System.Windows.Controls;

namespace FlickrSlideShow
{
    public partial class Thumbnail
    {
        internal Grid LayoutRoot;
        internal Image thumbnailImage;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("/FlickrSlideShow;component/Thumbnail.xaml", UriKind.Relative));
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.thumbnailImage = (Image)this.FindName("thumbnailImage");
        }
    }
}
