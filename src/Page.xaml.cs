/*
 * Sends a search to a Flickr REST endpoint, parses the XML reply into FlickrImage values and
 * places one thumbnail in each cell of the imageOverview grid. A thumbnail is dragged on dragLayer
 * and dropped either over the scroller, which moves it into thumbnailContainer, or anywhere else,
 * which returns it to the grid. The slideshow cycles through thumbnailContainer. A timer starts a
 * fade-out every five seconds, and when the fade-out completes the next image is loaded and faded
 * in. isDragging and mousePosition are shared by the three mouse handlers, and imageIndex and
 * isSlideshow by the slideshow methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Net;
using System.Xml.Linq;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace FlickrSlideShow
{
    public partial class Page : UserControl
    {
        public Page()
        {
            InitializeComponent();
            this.imageOverview.Visibility = Visibility.Visible;
            this.fadeOutAnimation.Completed += new EventHandler(fadeOutAnimation_Completed);
            // 5000 milliseconds, so one fade-out starts every five seconds.
            slideshowTimer.Interval = new TimeSpan(0, 0, 0, 0, 5000);
            slideshowTimer.Tick += new EventHandler(slideshowTimer_Tick);
        }

        private bool isDragging = false;
        private IEnumerable<FlickrImage> images;
        private string searchText;
        private Point mousePosition;
        /// <summary>
        /// Position in thumbnailContainer of the next slide to show; showNextSlide wraps it back to
        /// 0.
        /// </summary>
        private int imageIndex = 0;
        private bool isSlideshow = false;
        DispatcherTimer slideshowTimer = new DispatcherTimer();

        // Handles the click event on the search button
        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            // Kept in a field because loadImages overwrites the input box with a loading message,
            // and the completion handler restores this text.
            searchText = this.searchInput.Text;
            loadImages(searchText);
        }

        // Called when searching for photos
        private void loadImages(string topic)
        {
            string appId = "YOUR_FLICKR_API_KEY";
            // Argument {1} is the key and {0} the escaped topic; a null topic is sent as empty
            // text.
            string flickrUrl = String.Format("http://api.flickr.com/services/rest/?method=flickr.photos.search&api_key={1}&text={0}",
                Uri.EscapeDataString(topic ?? string.Empty), appId);

            // Each search uses a new WebClient; its reply arrives in
            // flickrService_DownloadStringCompleted.
            WebClient flickrService = new WebClient();
            flickrService.DownloadStringCompleted += new DownloadStringCompletedEventHandler(flickrService_DownloadStringCompleted);
            flickrService.DownloadStringAsync(new Uri(flickrUrl));
            this.searchInput.Text = "Bilder werden geladen...";

        }

        // Called when the download of result is completed
        private void flickrService_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On a network error only the input box changes; the current thumbnails, selection and
            // slideshow stay as they were.
            if (e.Error != null)
            {
                this.searchInput.Text = "Fehler! (" + e.Error.Message + ")";
                return;
            }
            XDocument reply = XDocument.Parse(e.Result);
            // A reply whose rsp root has stat "fail" puts the whole raw reply text into the input
            // box.
            if (reply.Element("rsp").Attribute("stat").Value == "fail")
            {
                this.searchInput.Text = "Fehler! (" + e.Result + ")";
            }
            else
            {
                this.searchInput.Text = searchText;

                // A successful search stops any slideshow and empties both the grid and the
                // selection. It then shows the label and hides the slideshow button, because
                // nothing is selected.
                stopSlideShow();
                this.imageOverview.Children.Clear();
                this.thumbnailContainer.Children.Clear();
                this.selectionLabel.Visibility = Visibility.Visible;
                this.slideshowButton.Visibility = Visibility.Collapsed;

                // Every element below photos becomes one FlickrImage, and a missing attribute
                // comes out null through the string cast. The query is deferred, so it runs again
                // each time images is enumerated.
                this.images = from photo in reply.Element("rsp").Element("photos").Descendants().ToList()
                              select new FlickrImage
                              {
                                  Id = (string)photo.Attribute("id"),
                                  Secret = (string)photo.Attribute("secret"),
                                  Server = (string)photo.Attribute("server"),
                                  Farm = (string)photo.Attribute("farm")
                              };

                initializeThumbnails();
            }
        }

        // Fills the image overview with thumbnail controls
        private void initializeThumbnails()
        {
            // Cells fill row by row: with 3 columns, row 1 column 2 takes index 1*3+2=5, the sixth
            // photo. Photos beyond rowCount*colCount get no thumbnail, and cells beyond the last
            // photo stay empty because FirstOrDefault returns null.
            int rowCount = this.imageOverview.RowDefinitions.Count;
            int colCount = this.imageOverview.ColumnDefinitions.Count;

            for (int row = 0; row < rowCount; row++)
            {
                for (int col = 0; col < colCount; col++)
                {
                    var index = row * colCount + col;
                    FlickrImage imgData = this.images.Skip(index).FirstOrDefault();
                    if (imgData == null) continue;
                    Thumbnail tb = createThumbnail(imgData.ImageUrl, row, col);
                    this.imageOverview.Children.Add(tb);
                }
            }
        }

        // Creates a thumbnail control, sets the image source, 
        // sets column and row of the grid and attaches event handlers for drag&drop behavior
        private Thumbnail createThumbnail(string imageUrl, int row, int column)
        {
            // The Grid row and column stay set on the thumbnail, so dropping it back on the grid
            // puts it in the same cell.
            Thumbnail tn = new Thumbnail(imageUrl);
            tn.SetValue(Grid.ColumnProperty, column);
            tn.SetValue(Grid.RowProperty, row);

            // Each thumbnail gets all three handlers; mouse capture in the down handler keeps move
            // and up events coming to it while the pointer leaves it.
            tn.MouseLeftButtonDown += new MouseButtonEventHandler(thumbnail_MouseLeftButtonDown);
            tn.MouseMove += new MouseEventHandler(thumbnail_MouseMove);
            tn.MouseLeftButtonUp += new MouseButtonEventHandler(thumbnail_MouseLeftButtonUp);

            return tn;
        }

        private void thumbnail_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            Thumbnail tmpTn = sender as Thumbnail;

            if (element != null)
            {
                isDragging = true;
                // mousePosition is taken relative to the root, and tnPosition is the pointer's
                // offset inside the thumbnail's image.
                mousePosition = e.GetPosition(null);
                Point tnPosition = e.GetPosition(tmpTn.thumbnailImage);

                element.CaptureMouse();
                element.Cursor = Cursors.Hand;

                (element.Parent as Panel).Children.Remove(element);
                // Having just left its panel, the element joins dragLayer, where Canvas.Left and
                // Top position it.
                dragLayer.Children.Add(element);

                // Subtracting the grab offset keeps the image under the pointer: pointer at
                // (300,200) grabbed 40,30 into the image gives Left 260 and Top 170.
                element.SetValue(Canvas.LeftProperty, mousePosition.X - tnPosition.X);
                element.SetValue(Canvas.TopProperty, mousePosition.Y - tnPosition.Y);
            }
        }

        // Either adds the selected image to the image overview (if dropped in there) or the thumbnail container (if dropped in)
        private void thumbnail_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            // The hit test uses the pointer position relative to layoutRoot.
            var elementsUnderMouse = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(layoutRoot), layoutRoot);

            fe.ReleaseMouseCapture();
            fe.Cursor = null;

            isDragging = false;

            dragLayer.Children.Remove(fe);

            // A drop anywhere over the scroller appends to thumbnailContainer; any other drop
            // returns the thumbnail to the grid at its kept row and column.
            if (elementsUnderMouse.Contains(scroller))
            {
                thumbnailContainer.Children.Add(fe);
            }
            else
            {
                imageOverview.Children.Add(fe);
            }

            // The slideshow button is shown only while thumbnailContainer holds at least one
            // image, since showNextSlide needs one.
            if (thumbnailContainer.Children.Count > 0)
            {
                selectionLabel.Visibility = Visibility.Collapsed;
                slideshowButton.Visibility = Visibility.Visible;
            }
            else
            {
                selectionLabel.Visibility = Visibility.Visible;
                slideshowButton.Visibility = Visibility.Collapsed;
            }

            // Reset so the next drag starts from the position recorded on button down.
            mousePosition.X = mousePosition.Y = 0;
        }

        // Moves the selected image while dragging
        private void thumbnail_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            Point mousePos = e.GetPosition(null);

            // isDragging is shared by all thumbnails; a move without a drag in progress changes
            // nothing.
            if (isDragging)
            {
                // Only the distance since the previous event is applied: moving from (300,200) to
                // (310,195) shifts Left by +10 and Top by -5, then stores the new point.
                double offsetY = mousePos.Y - mousePosition.Y;
                double offsetX = mousePos.X - mousePosition.X;

                double newTop = offsetY + (double)element.GetValue(Canvas.TopProperty);
                double newLeft = offsetX + (double)element.GetValue(Canvas.LeftProperty);

                element.SetValue(Canvas.TopProperty, newTop);
                element.SetValue(Canvas.LeftProperty, newLeft);
                mousePosition = mousePos;
            }
        }

        // Start/Stop Slideshow
        private void slideshowButton_Click(object sender, RoutedEventArgs e)
        {
            // The same button both starts and stops; isSlideshow decides which.
            if (!isSlideshow)
            {
               startSlideShow();
            }
            else
            {
                stopSlideShow();
            }
        }

        // Starts the slideshow
        private void startSlideShow()
        {
            isSlideshow = true;
            // Each start begins again at the first selected image; Opacity is 0 before the first
            // fade-in begins.
            imageIndex = 0;
            this.imageOverview.Visibility = Visibility.Collapsed;
            this.scroller.Visibility = Visibility.Collapsed;
            this.slideshowImage.Opacity = 0;
            this.slideshowImage.Visibility = Visibility.Visible;
            this.slideshowButton.Content = "Slideshow anhalten";
            // The first slide shows at once; the timer brings the following ones.
            showNextSlide();
            slideshowTimer.Start();
        }

        // Stops the slideshow
        private void stopSlideShow()
        {
            // A fade-out already running still fires Completed after this, which is why
            // fadeOutAnimation_Completed checks isSlideshow.
            slideshowTimer.Stop();
            isSlideshow = false;
            this.slideshowImage.Visibility = Visibility.Collapsed;
            this.imageOverview.Visibility = Visibility.Visible;
            this.scroller.Visibility = Visibility.Visible;
            this.slideshowButton.Content = "Slideshow starten";
        }

        // Displays the next image
        private void showNextSlide()
        {
            var controls = thumbnailContainer.Children;

            if (controls == null) return;

            // With 3 selected images the index runs 0, 1, 2, and 3 resets to 0.
            if (imageIndex >= controls.Count)
                imageIndex = 0;

            // First requires at least one child in thumbnailContainer.
            Thumbnail tb = (Thumbnail)controls.Skip(imageIndex).First();
            // Only the URL string is taken from the thumbnail; setImageSource builds a new
            // BitmapImage from it.
            setImageSource(tb.ImageSource, slideshowImage);

            fadeInAnimation.Begin();
            // Advanced after display so it points to the following slide.
            imageIndex++;

        }

        // Sets the Image source, given as a URL
        private void setImageSource(string url, Image imageControl)
        {
            // RelativeOrAbsolute accepts absolute web addresses as well as relative paths.
            Uri tmpSrc = new Uri(url, UriKind.RelativeOrAbsolute);
            BitmapImage bmp = new BitmapImage(tmpSrc);
            imageControl.SetValue(Image.SourceProperty, bmp);
        }

        // Invoked on a tick of the slideshow timer
        void slideshowTimer_Tick(object sender, EventArgs e)
        {
            // The tick only starts the fade-out; the image change waits for its Completed event.
            this.fadeOutAnimation.Begin();
        }

        // Invoked when fadeOut animation is finished; a stopped slideshow shows no next slide
        void fadeOutAnimation_Completed(object sender, EventArgs e)
        {
            if (isSlideshow) showNextSlide();
        }
    }
}
