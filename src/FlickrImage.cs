/*
 * Holds the four attributes of one search-result photo and combines them into its image address.
 * Page fills one per photo element and hands ImageUrl to each Thumbnail.
 */
namespace FlickrSlideShow
{
    /// <summary>
    /// Provides the ImageUrl for Flickr images
    /// </summary>
    public class FlickrImage
    {
        private string _id;
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _secret;
        public string Secret
        {
            get { return _secret; }
            set { _secret = value; }
        }
        private string _server;
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }
        private string _farm;
        public string Farm
        {
            get { return _farm; }
            set { _farm = value; }
        }

        public string ImageUrl
        {
            get
            {
                // Farm completes the host name and Server is the folder. The file name is Id and
                // Secret joined by an underscore, plus .jpg. A null part formats as empty text.
                return string.Format("http://farm{0}.static.flickr.com/{1}/{2}_{3}.jpg", this.Farm, this.Server, this.Id, this.Secret);
            }
        }
    }
}
