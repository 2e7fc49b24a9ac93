// Generated from Page.xaml, as Silverlight's build does.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FlickrSlideShow
{
    public partial class Page
    {
        internal Grid layoutRoot;
        internal Storyboard fadeInAnimation;
        internal Storyboard fadeOutAnimation;
        internal StackPanel searchControl;
        internal TextBlock searchInputLabel;
        internal TextBox searchInput;
        internal Button searchButton;
        internal Image slideshowImage;
        internal Grid imageOverview;
        internal ScrollViewer scroller;
        internal StackPanel thumbnailContainer;
        internal TextBlock selectionLabel;
        internal Button slideshowButton;
        internal Canvas dragLayer;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("/FlickrSlideShow;component/Page.xaml", UriKind.Relative));
            this.layoutRoot = (Grid)this.FindName("layoutRoot");
            this.fadeInAnimation = (Storyboard)this.FindName("fadeInAnimation");
            this.fadeOutAnimation = (Storyboard)this.FindName("fadeOutAnimation");
            this.searchControl = (StackPanel)this.FindName("searchControl");
            this.searchInputLabel = (TextBlock)this.FindName("searchInputLabel");
            this.searchInput = (TextBox)this.FindName("searchInput");
            this.searchButton = (Button)this.FindName("searchButton");
            this.slideshowImage = (Image)this.FindName("slideshowImage");
            this.imageOverview = (Grid)this.FindName("imageOverview");
            this.scroller = (ScrollViewer)this.FindName("scroller");
            this.thumbnailContainer = (StackPanel)this.FindName("thumbnailContainer");
            this.selectionLabel = (TextBlock)this.FindName("selectionLabel");
            this.slideshowButton = (Button)this.FindName("slideshowButton");
            this.dragLayer = (Canvas)this.FindName("dragLayer");
        }
    }
}
