// Stand-in for the Silverlight 2 runtime and plug-in (System.Windows), only what FlickrSlideShow uses:
// elements, XAML loading, a plain layout and mouse input; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

[assembly: InternalsVisibleTo("Host")]

namespace System.Windows;

public enum Visibility { Visible, Collapsed }

public enum GridUnitType { Auto, Pixel, Star }

public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

public class RoutedEventArgs : EventArgs
{
}

public class StartupEventArgs : EventArgs
{
}

public class ApplicationUnhandledExceptionEventArgs : EventArgs
{
    public Exception ExceptionObject { get; internal set; }
    public bool Handled { get; set; }
}

public struct Point
{
    public double X, Y;
}

public struct Thickness
{
    public double Left, Top, Right, Bottom;
}

public struct GridLength
{
    public double Value;
    public GridUnitType GridUnitType;
}

public struct Duration
{
    public TimeSpan TimeSpan;
}

public class DependencyProperty
{
    internal readonly object Default;

    internal DependencyProperty(object defaultValue)
    {
        this.Default = defaultValue;
    }
}

public class DependencyObject
{
    private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

    // The x:Name scope of the XAML this object came from
    internal Dictionary<string, object> Scope;

    public object GetValue(DependencyProperty dp)
    {
        object value;
        return this.values.TryGetValue(dp, out value) ? value : dp.Default;
    }

    public void SetValue(DependencyProperty dp, object value)
    {
        this.values[dp] = value;
    }
}

public class UIElement : DependencyObject
{
    private static UIElement captured;

    // Bounds in the root's coordinates, set by the layout
    internal double X, Y, W, H;

    public Visibility Visibility { get; set; }
    public double Opacity { get; set; } = 1;
    public bool IsHitTestVisible { get; set; } = true;

    public event MouseButtonEventHandler MouseLeftButtonDown;
    public event MouseButtonEventHandler MouseLeftButtonUp;
    public event MouseEventHandler MouseMove;

    /// <summary>
    /// Capture is always granted and true is returned, whereas Silverlight's CaptureMouse returns
    /// false when capture cannot be taken.
    /// </summary>
    public bool CaptureMouse()
    {
        captured = this;
        return true;
    }

    public void ReleaseMouseCapture()
    {
        if (captured == this) captured = null;
    }

    // Raises press (0), move (1) or release (2) on the capturing or topmost element and its ancestors
    internal static void RaiseMouse(int kind, Point position)
    {
        List<FrameworkElement> route = new List<FrameworkElement>();
        UIElement target = captured ?? VisualTreeHelper.FindElementsInHostCoordinates(position, Application.Current.RootVisual).FirstOrDefault();
        for (FrameworkElement e = target as FrameworkElement; e != null; e = e.Parent as FrameworkElement) route.Add(e);
        MouseButtonEventArgs args = new MouseButtonEventArgs { Position = position };
        // Every element on the route gets the event, since these args carry no Handled flag to
        // stop the bubbling, unlike Silverlight's MouseButtonEventArgs.
        foreach (UIElement e in route)
        {
            if (kind == 1) e.MouseMove?.Invoke(e, args);
            else (kind == 0 ? e.MouseLeftButtonDown : e.MouseLeftButtonUp)?.Invoke(e, args);
        }
    }
}

public class FrameworkElement : UIElement
{
    public double Width { get; set; } = double.NaN;
    public double Height { get; set; } = double.NaN;
    public Thickness Margin { get; set; }
    public string Name { get; set; }
    public Cursor Cursor { get; set; }
    public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();

    /// <summary>
    /// The parent is found by searching the tree under RootVisual on each call, so an element that
    /// is not under RootVisual gets null here even when it sits in a panel, unlike Silverlight.
    /// </summary>
    public DependencyObject Parent
    {
        get { return All((FrameworkElement)Application.Current.RootVisual).FirstOrDefault(e => e.Kids.Contains(this)); }
    }

    // A panel's children or a control's content
    internal IEnumerable<FrameworkElement> Kids
    {
        get { return (this as Panel)?.Children.Cast<FrameworkElement>() ?? new[] { (this as ContentControl)?.Content as FrameworkElement }.Where(e => e != null); }
    }

    internal static IEnumerable<FrameworkElement> All(FrameworkElement e)
    {
        return new[] { e }.Concat(e.Kids.SelectMany(All));
    }

    public object FindName(string name)
    {
        object found = null;
        this.Scope?.TryGetValue(name, out found);
        return found;
    }

    internal static void Layout()
    {
        FrameworkElement root = (FrameworkElement)Application.Current.RootVisual;
        // The root is laid out at its own Width and Height, with no plug-in area behind it;
        // Silverlight sizes the root to the plug-in.
        root.Arrange(0, 0, root.Width, root.Height);
    }

    // The size with margins: a line of text, else the largest child's
    internal (double W, double H) Measure()
    {
        if (this.Visibility == Visibility.Collapsed) return (0, 0);
        string text = (this as TextBlock)?.Text ?? (this as TextBox)?.Text ?? (this as ContentControl)?.Content as string;
        List<(double W, double H)> sizes = this.Kids.Select(k => k.Measure()).ToList();
        // Text is sized at a fixed 7 pixels a character by 20 pixels high, whatever its font,
        // where Silverlight measures the rendered glyphs.
        double width = text != null ? text.Length * 7 : sizes.Select(s => s.W).DefaultIfEmpty().Max(), height = text != null ? 20 : sizes.Select(s => s.H).DefaultIfEmpty().Max();
        return ((double.IsNaN(this.Width) ? width : this.Width) + this.Margin.Left + this.Margin.Right,
            (double.IsNaN(this.Height) ? height : this.Height) + this.Margin.Top + this.Margin.Bottom);
    }

    // Places the element in a slot, less its margins
    internal void Arrange(double x, double y, double width, double height)
    {
        this.X = x + this.Margin.Left;
        this.Y = y + this.Margin.Top;
        // An element with a set Width or Height is placed at the slot's top-left corner here,
        // whereas Silverlight's default Stretch alignment centres it in a larger slot.
        this.W = double.IsNaN(this.Width) ? Math.Max(0, width - this.Margin.Left - this.Margin.Right) : this.Width;
        this.H = double.IsNaN(this.Height) ? Math.Max(0, height - this.Margin.Top - this.Margin.Bottom) : this.Height;
        this.ArrangeCore();
    }

    internal virtual void ArrangeCore()
    {
        foreach (FrameworkElement kid in this.Kids) kid.Arrange(this.X, this.Y, this.W, this.H);
    }
}

public class Application
{
    public Application()
    {
        Current = this;
    }

    public static Application Current { get; private set; }
    public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();
    public UIElement RootVisual { get; set; }

    public event EventHandler<StartupEventArgs> Startup;
    /// <summary>
    /// Nothing here raises Exit, which Silverlight raises when the application shuts down.
    /// </summary>
    public event EventHandler Exit;
    public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

    public static void LoadComponent(object component, Uri resourceLocator)
    {
        Xaml.Load(component, resourceLocator);
    }

    internal void OnStartup()
    {
        this.Startup?.Invoke(this, new StartupEventArgs());
    }

    // True when a handler handled the exception
    internal bool OnUnhandledException(Exception ex)
    {
        ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = ex };
        this.UnhandledException?.Invoke(this, args);
        return args.Handled;
    }
}

public class Deployment
{
    public static Deployment Current { get; } = new Deployment();
    public Dispatcher Dispatcher { get; } = new Dispatcher();
}

internal static class Xaml
{
    private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

    // Loads "/Assembly;component/File.xaml" from that assembly's resources
    internal static void Load(object component, Uri resourceLocator)
    {
        string[] parts = resourceLocator.OriginalString.Split('/', ';');
        Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == parts[1]);
        Build(XElement.Load(assembly.GetManifestResourceStream(parts[3])), component, component, new Dictionary<string, object>());
    }

    // Sets the attributes that name a member (the others only style the drawing), then the children
    private static object Build(XElement element, object o, object component, Dictionary<string, object> scope)
    {
        Type type = o.GetType();
        if (o is DependencyObject) ((DependencyObject)o).Scope = scope;
        foreach (XAttribute a in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.LocalName != "Class"))
        {
            string[] name = a.Name.LocalName.Split('.');
            PropertyInfo property = type.GetProperty(name[0]);
            EventInfo e = type.GetEvent(name[0]);
            if (a.Name.Namespace == X)
            {
                scope[a.Value] = o;
                if (o is FrameworkElement) ((FrameworkElement)o).Name = a.Value;
            }
            else if (name.Length > 1)
            {
                DependencyProperty dp = (DependencyProperty)TypeNamed(name[0]).GetField(name[1] + "Property").GetValue(null);
                ((DependencyObject)o).SetValue(dp, Convert(a.Value, dp.Default?.GetType() ?? typeof(string)));
            }
            else if (property != null)
            {
                property.SetValue(o, Convert(a.Value, property.PropertyType));
            }
            else
            {
                // An attribute that names no property, attached property or event is dropped here,
                // where Silverlight's XAML parser throws.
                e?.AddEventHandler(o, Delegate.CreateDelegate(e.EventHandlerType, component, a.Value));
            }
        }
        foreach (XElement c in element.Elements())
        {
            // A property element (Grid.RowDefinitions) fills that property, else Children or Content
            string[] name = c.Name.LocalName.Split('.');
            object target = type.GetProperty(name.Length > 1 ? name[1] : "Children")?.GetValue(o);
            foreach (XElement item in name.Length > 1 ? c.Elements() : new[] { c })
            {
                object child = Build(item, Activator.CreateInstance(TypeNamed(item.Name.LocalName)), component, scope);
                if (target is IDictionary) ((IDictionary)target).Add((string)item.Attribute(X + "Name"), child);
                else if (target is IList) ((IList)target).Add(child);
                else type.GetProperty("Content").SetValue(o, child);
            }
        }
        return o;
    }

    private static Type TypeNamed(string name)
    {
        return typeof(Xaml).Assembly.GetTypes().First(t => t.IsPublic && t.Name == name);
    }

    // Of the text's numbers, an empty one (as in "*") counts 1
    private static object Convert(string text, Type type)
    {
        double[] n = text.Replace('*', ',').Split(',').Select(s => s == "" ? 1 : double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0).ToArray();
        type = Nullable.GetUnderlyingType(type) ?? type;
        n = n.Length == 1 ? new[] { n[0], n[0], n[0], n[0] } : n;
        if (type == typeof(Thickness)) return new Thickness { Left = n[0], Top = n[1], Right = n[2], Bottom = n[3] };
        if (type == typeof(GridLength)) return new GridLength { Value = n[0], GridUnitType = text == "Auto" ? GridUnitType.Auto : text.EndsWith("*") ? GridUnitType.Star : GridUnitType.Pixel };
        if (type == typeof(Duration)) return new Duration { TimeSpan = TimeSpan.Parse(text, CultureInfo.InvariantCulture) };
        if (type == typeof(Brush)) return new SolidColorBrush { ColorName = text };
        return type.IsEnum ? Enum.Parse(type, text) : type == typeof(object) ? text : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}
