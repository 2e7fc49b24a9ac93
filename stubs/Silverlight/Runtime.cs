// Stand-in for Silverlight's UI thread and timer, the browser bridge, and the media, animation and
// input types; storyboards set their targets' values in time, and nothing is downloaded.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace System.Windows.Threading
{
    // The UI thread; as its SynchronizationContext, it runs async completions
    public class Dispatcher : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        internal Dispatcher()
        {
            new Thread(this.Run) { IsBackground = true }.Start();
        }

        public void BeginInvoke(Action a)
        {
            this.queue.Add(a);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            this.BeginInvoke(() => d(state));
        }

        // An exception goes to Application.UnhandledException; left unhandled, it ends the program
        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (Action a in this.queue.GetConsumingEnumerable())
            {
                try
                {
                    a();
                }
                catch (Exception ex) when (Application.Current.OnUnhandledException(ex))
                {
                }
            }
        }
    }

    public class DispatcherTimer
    {
        private Timer timer;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            this.Stop();
            Timer started = null;
            started = this.timer = new Timer(_ => Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                if (this.timer == started) this.Tick?.Invoke(this, EventArgs.Empty);
            }), null, this.Interval, this.Interval);
        }

        public void Stop()
        {
            this.timer?.Dispose();
            this.timer = null;
        }
    }
}

namespace System.Windows.Ink
{
    // Placeholder for the app's using
    internal class Stroke
    {
    }
}

namespace System.Windows.Documents
{
    // Placeholder for the app's using
    internal class Run
    {
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        // Writes the script to standard error, the page's script console
        public object Eval(string code)
        {
            // No script runs and the result is always null, unlike Silverlight, where Eval runs
            // the script in the page and returns its value.
            Console.Error.WriteLine(code);
            return null;
        }
    }
}

namespace System.Windows.Media
{
    public class Brush
    {
    }

    // A brush of a named colour, such as "White"
    public class SolidColorBrush : Brush
    {
        internal string ColorName;
    }

    public class ImageSource
    {
    }

    public static class VisualTreeHelper
    {
        // Topmost first; a panel without a background lets the point through
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            FrameworkElement.Layout();
            List<UIElement> hits = new List<UIElement>();
            Hit((FrameworkElement)subtree, intersectingPoint, hits);
            return hits;
        }

        private static void Hit(FrameworkElement e, Point p, List<UIElement> hits)
        {
            if (e.Visibility == Visibility.Collapsed || !e.IsHitTestVisible) return;
            if (p.X >= e.X && p.X < e.X + e.W && p.Y >= e.Y && p.Y < e.Y + e.H && (!(e is Panel) || ((Panel)e).Background != null)) hits.Insert(0, e);
            foreach (FrameworkElement kid in e.Kids) Hit(kid, p, hits);
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            this.UriSource = uriSource;
        }

        public Uri UriSource { get; private set; }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    public class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = new DependencyProperty(null);
        public static readonly DependencyProperty TargetPropertyProperty = new DependencyProperty(null);

        public List<Timeline> Children { get; } = new List<Timeline>();

        public event EventHandler Completed;

        // Sets each target to From, after Duration to To, then raises Completed
        public void Begin()
        {
            List<DoubleAnimation> animations = this.Children.Cast<DoubleAnimation>().ToList();
            animations.ForEach(a => Animate(a, a.From));
            // There are no values in between: each target holds From for the whole of the longest
            // Duration and then jumps to To, unlike Silverlight, which interpolates over each
            // animation's own Duration.
            Task.Delay(animations.Max(a => a.Duration.TimeSpan)).ContinueWith(_ => Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                animations.ForEach(a => Animate(a, a.To));
                this.Completed?.Invoke(this, EventArgs.Empty);
            }));
        }

        private static void Animate(DoubleAnimation animation, double? value)
        {
            object target = animation.Scope[(string)animation.GetValue(TargetNameProperty)];
            // TargetProperty must be a plain property name such as Opacity; a property path such
            // as (UIElement.Opacity), which Silverlight accepts, finds no property here.
            if (value != null) target.GetType().GetProperty((string)animation.GetValue(TargetPropertyProperty)).SetValue(target, value.Value);
        }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        internal Point Position;

        public Point GetPosition(UIElement relativeTo)
        {
            if (relativeTo == null) return this.Position;
            FrameworkElement.Layout();
            return new Point { X = this.Position.X - relativeTo.X, Y = this.Position.Y - relativeTo.Y };
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public sealed class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Hand { get; } = new Cursor();
    }
}
