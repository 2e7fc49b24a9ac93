/*
 * Shows one image in a small control. The string constructor stores the URL in ImageSource, which
 * Page's slideshow reads back, and loads it into thumbnailImage. Page also measures the drag grab
 * offset against thumbnailImage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FlickrSlideShow
{
    public partial class Thumbnail : UserControl
    {
        /// <summary>
        /// This constructor leaves ImageSource null and shows no image.
        /// </summary>
        public Thumbnail()
        {
            InitializeComponent();
        }
        private string _imageSource;
        public string ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value; }
        }
        public Thumbnail(string imgSource)
        {
            InitializeComponent();
            // The URL is kept as given, so the slideshow can load the same image again.
            ImageSource = imgSource;
            Uri tmpSrc = new Uri(imgSource, UriKind.RelativeOrAbsolute);
            System.Windows.Media.Imaging.BitmapImage bmp = new System.Windows.Media.Imaging.BitmapImage(tmpSrc);
            this.thumbnailImage.SetValue(Image.SourceProperty, bmp);
        }

    }
}
