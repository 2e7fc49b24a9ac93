// Stand-in for the Silverlight browser plug-in: starts FlickrSlideShow.App and does the user's
// commands read from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Host;

public static class Plugin
{
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null) Console.Write(Do(line));
    }

    // Creates the application on the UI thread and raises its Startup
    public static void Start()
    {
        OnUIThread(() => new FlickrSlideShow.App().OnStartup());
    }

    // Does type NAME TEXT, click NAME, drag X1 Y1 X2 Y2, wait SECONDS or show; returns what it prints
    public static string Do(string command)
    {
        string[] words = command.Split(new[] { ' ' }, 3);
        double[] n = command.Split(' ').Skip(1).Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0).ToArray();
        StringBuilder output = new StringBuilder();
        if (words[0] == "wait") Thread.Sleep(TimeSpan.FromSeconds(n[0]));
        else OnUIThread(delegate
        {
            FrameworkElement root = (FrameworkElement)Application.Current.RootVisual;
            if (words[0] == "type") ((TextBox)root.FindName(words[1])).Text = words.Length > 2 ? words[2] : string.Empty;
            if (words[0] == "click") ((Button)root.FindName(words[1])).OnClick();
            for (int kind = 0; kind < 3 && words[0] == "drag"; kind++) UIElement.RaiseMouse(kind, new Point { X = n[kind > 0 ? 2 : 0], Y = n[kind > 0 ? 3 : 1] });
            if (words[0] == "show")
            {
                FrameworkElement.Layout();
                Show(root, string.Empty, output);
            }
        });
        return output.ToString();
    }

    // Prints an element and its children, indented two spaces a level
    private static void Show(FrameworkElement e, string indent, StringBuilder output)
    {
        output.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}{2} @{3:0.#},{4:0.#} {5:0.#}x{6:0.#}{7}", indent, e.GetType().Name,
            e.Name == null ? null : " #" + e.Name, e.X, e.Y, e.W, e.H, e.Visibility == Visibility.Collapsed ? " collapsed" : null);
        string text = (e as TextBlock)?.Text ?? (e as TextBox)?.Text;
        output.Append(text == null ? null : " text=\"" + text + "\"").Append(e is Button ? " content=\"" + ((Button)e).Content + "\"" : null)
            .AppendLine((e as Image)?.Source == null ? null : " source=" + ((BitmapImage)((Image)e).Source).UriSource);
        foreach (FrameworkElement kid in e.Kids) Show(kid, indent + "  ", output);
    }

    // Runs an action on the UI thread and waits for it
    private static void OnUIThread(Action action)
    {
        ManualResetEventSlim done = new ManualResetEventSlim();
        Deployment.Current.Dispatcher.BeginInvoke(delegate
        {
            try
            {
                action();
            }
            finally
            {
                done.Set();
            }
        });
        done.Wait();
    }
}
