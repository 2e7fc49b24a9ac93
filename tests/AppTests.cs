/*
 * Runs the app as the host starts it and drives it through text commands to Plugin.Do, checking
 * either the dump that "show" returns or controls looked up by name under the root visual. Flickr
 * requests reach a local server through the default web proxy. Each test gets a fresh instance, so
 * the constructor resets the proxy and restarts the plugin. Control reads are sent to the UI
 * thread through UI, and Until polls such reads until a deadline.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using FlickrSlideShow;
using Host;
using Xunit;

namespace Tests;

// The jobs through App as the host starts it, with the Flickr stand-in behind the proxy setting
public class AppTests
{
    /// <summary>
    /// URL of the first "cat" result, expected in grid cell 0,0, in the strip after SelectFirst,
    /// and as the first slide.
    /// </summary>
    private const string FirstCat = "http://farm5.static.flickr.com/4101/5012341_a1b2c3.jpg";

    // The first two cells' thumbnails lie at 12,48 and 208,48, the strip at 8,482 784x110
    private const string SelectFirst = "drag 50 80 100 530";

    /// <summary>
    /// Started once when the class is first used and shared by every test; the returned port builds
    /// the proxy address.
    /// </summary>
    private static readonly int FlickrPort = Flickr.Server.Start(0);

    public AppTests()
    {
        // Reset before every test because the failed-search test points the proxy at port 1 and
        // would otherwise break later searches.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FlickrPort);
        Plugin.Start();
    }

    [Fact]
    public void StartShowsThePageOfPageXaml()
    {
        string show = Plugin.Do("show");

        Assert.StartsWith("Page @0,0 800x600\n", show);
        Assert.Matches("#searchInput .* text=\"\"\n.*#searchButton .* content=\"Suchen\"", show);
        Assert.Matches("#imageOverview .*\n    Grid ", show);
        Assert.Contains("text=\"Bilder hierher ziehen, um sie für die Slideshow auszuwählen\"", show);
        Assert.Matches("#slideshowButton .* collapsed content=\"Slideshow starten\"", show);
        Assert.Matches("#slideshowImage .* collapsed", show);
    }

    [Fact]
    public void SearchFillsTheGridRowByRowWithAtMost12Thumbnails()
    {
        Search("cat");

        // Index i maps to row i / 4 and column i % 4, so i = 5 gives (1,1) and i = 11 gives (2,3):
        // three full rows of four.
        Assert.Equal(Enumerable.Range(0, 12).Select(i => (i / 4, i % 4)), Thumbnails("imageOverview").Select(Cell));
        Assert.Matches("text=\"cat\"(.*\n)+.*#thumbnailImage @12,48 120x90 source=" + FirstCat, Plugin.Do("show"));

        // A new search clears grid and strip, and fewer results leave cells empty
        Plugin.Do(SelectFirst);
        Search("dog");

        // The "dog" reply yields three pictures, which fill only the first row.
        Assert.Equal(new[] { (0, 0), (0, 1), (0, 2) }, Thumbnails("imageOverview").Select(Cell));
        Assert.Empty(Thumbnails("thumbnailContainer"));
        Assert.Equal((true, false), (Visible("selectionLabel"), Visible("slideshowButton")));
    }

    [Fact]
    public void AFailedSearchShowsTheErrorAndKeepsThePictures()
    {
        Search("cat");

        Search(string.Empty);
        // An empty term gets a fail reply from the server, shown raw after the error prefix.
        Assert.StartsWith("Fehler! (<rsp stat=\"fail\"><err code=\"3\"", Named<TextBox>("searchInput").Text);
        // With the proxy on port 1 the request fails before any reply arrives, so the message
        // holds no response markup.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
        Search("cat");
        Assert.Matches("^Fehler! \\([^<]+\\)$", Named<TextBox>("searchInput").Text);
        // Neither failure removes the twelve pictures from the first search.
        Assert.Equal(12, Thumbnails("imageOverview").Length);
    }

    [Fact]
    public void DraggingAThumbnailToTheStripSelectsItAndBackToTheGridReturnsItToItsCell()
    {
        Search("cat");

        Plugin.Do(SelectFirst);
        Assert.Equal(FirstCat, Thumbnails("thumbnailContainer").Single().ImageSource);
        Assert.Equal((false, true), (Visible("selectionLabel"), Visible("slideshowButton")));

        Plugin.Do("drag 50 530 500 300");
        // The returned thumbnail is the last child of the grid yet sits in its old cell.
        Assert.Equal((FirstCat, (0, 0)), Thumbnails("imageOverview").Select(t => (t.ImageSource, Cell(t))).Last());
        Assert.Equal((true, false), (Visible("selectionLabel"), Visible("slideshowButton")));
    }

    [Fact]
    public void TheSlideshowLoopsTheStripFadingEveryFiveSecondsUntilStopped()
    {
        Search("cat");
        Plugin.Do(SelectFirst);
        // 250,80 lies in the second cell's thumbnail, so the strip now holds two pictures.
        Plugin.Do("drag 250 80 300 530");

        Plugin.Do("click slideshowButton");
        Assert.Equal((false, false, "Slideshow anhalten"), (Visible("imageOverview"), Visible("scroller"), Named<Button>("slideshowButton").Content));
        Until(() => Slide() == FirstCat && Named<Image>("slideshowImage").Opacity == 1, 2);
        // Eight seconds leaves room for the five-second interval plus the fade.
        Until(() => Slide() == "http://farm5.static.flickr.com/4102/5012342_b2c3d4.jpg", 8);
        Until(() => Slide() == FirstCat, 8);

        Plugin.Do("click slideshowButton");
        Assert.Equal((true, true, false, "Slideshow starten"), (Visible("imageOverview"), Visible("scroller"), Visible("slideshowImage"), Named<Button>("slideshowButton").Content));
        Plugin.Do("click slideshowButton");
        Search("dog");
        Assert.False(Visible("slideshowImage"));
    }

    [Fact]
    public void AnUnhandledErrorIsReportedToThePageAndTheProgramGoesOn()
    {
        StringWriter console = new StringWriter();
        Console.SetError(console);
        // Thrown on the UI thread so it reaches the app's unhandled-error handler.
        Deployment.Current.Dispatcher.BeginInvoke(() => throw new InvalidOperationException("a \"quoted\" fault"));
        Until(() => console.ToString() != string.Empty, 5);

        // The report has the form of a script throw, with the message's double quotes turned into
        // single quotes.
        Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight 2 Application a 'quoted' fault   at ", console.ToString());
        Assert.StartsWith("Page @0,0 800x600", Plugin.Do("show"));
    }

    // Types the term, clicks "Suchen" and waits for the reply
    private static void Search(string term)
    {
        Plugin.Do("type searchInput " + term);
        Plugin.Do("click searchButton");
        // Waits up to ten seconds for the box to leave its loading text, which marks the reply as
        // handled.
        Until(() => Named<TextBox>("searchInput").Text != "Bilder werden geladen...", 10);
    }

    private static (int, int) Cell(Thumbnail thumbnail)
    {
        return ((int)thumbnail.GetValue(Grid.RowProperty), (int)thumbnail.GetValue(Grid.ColumnProperty));
    }

    private static bool Visible(string name)
    {
        return Named<UIElement>(name).Visibility == Visibility.Visible;
    }

    private static string Slide()
    {
        return ((BitmapImage)Named<Image>("slideshowImage").Source).UriSource.OriginalString;
    }

    private static Thumbnail[] Thumbnails(string panel)
    {
        // Every child must be a Thumbnail, or the cast throws.
        return UI(() => Named<Panel>(panel).Children.Cast<Thumbnail>().ToArray());
    }

    private static T Named<T>(string name)
    {
        return (T)((FrameworkElement)Application.Current.RootVisual).FindName(name);
    }

    // Runs a function on the UI thread and returns its result
    private static T UI<T>(Func<T> function)
    {
        Task<T> task = new Task<T>(function);
        Deployment.Current.Dispatcher.BeginInvoke(task.RunSynchronously);
        // Blocks the calling thread until the dispatcher has run the task; a thrown exception
        // surfaces here wrapped in an AggregateException.
        return task.Result;
    }

    private static void Until(Func<bool> condition, int seconds)
    {
        // Checks the condition on the UI thread about every 50 ms and fails once the deadline
        // passes with it still false; two seconds allows roughly 40 checks.
        for (DateTime end = DateTime.Now.AddSeconds(seconds); !UI(condition); Thread.Sleep(50)) Assert.True(DateTime.Now < end, "timed out");
    }
}
