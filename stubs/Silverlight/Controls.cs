// Stand-in for Silverlight's controls and panels, with a plain layout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls;

public enum Orientation { Vertical, Horizontal }

public class RowDefinition
{
    public GridLength Height { get; set; } = new GridLength { Value = 1, GridUnitType = GridUnitType.Star };
}

public class ColumnDefinition
{
    public GridLength Width { get; set; } = new GridLength { Value = 1, GridUnitType = GridUnitType.Star };
}

public class Panel : FrameworkElement
{
    public List<UIElement> Children { get; } = new List<UIElement>();
    public Brush Background { get; set; }
}

public class Grid : Panel
{
    public static readonly DependencyProperty RowProperty = new DependencyProperty(0);
    public static readonly DependencyProperty ColumnProperty = new DependencyProperty(0);
    public static readonly DependencyProperty RowSpanProperty = new DependencyProperty(1);

    public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
    public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

    internal override void ArrangeCore()
    {
        double[] columns = this.Sizes(false, this.W), rows = this.Sizes(true, this.H);
        foreach (FrameworkElement kid in this.Kids)
        {
            int column = Cell(kid, ColumnProperty, columns.Length), row = Cell(kid, RowProperty, rows.Length);
            // Each child fills exactly one column, since no ColumnSpan is kept here, unlike
            // Silverlight's Grid, which lets a child span columns.
            kid.Arrange(this.X + columns.Take(column).Sum(), this.Y + rows.Take(row).Sum(), columns[column],
                rows.Skip(row).Take((int)kid.GetValue(RowSpanProperty)).Sum());
        }
    }

    private static int Cell(FrameworkElement kid, DependencyProperty cell, int count)
    {
        return Math.Min((int)kid.GetValue(cell), count - 1);
    }

    // Pixels as given, Auto as the largest child, stars share the rest
    private double[] Sizes(bool rows, double space)
    {
        GridLength[] lengths = (rows ? this.RowDefinitions.Select(r => r.Height) : this.ColumnDefinitions.Select(c => c.Width))
            .DefaultIfEmpty(new RowDefinition().Height).ToArray();
        double[] sizes = lengths.Select((l, i) => l.GridUnitType == GridUnitType.Pixel ? l.Value : this.Kids
            .Where(k => Cell(k, rows ? RowProperty : ColumnProperty, lengths.Length) == i && (!rows || (int)k.GetValue(RowSpanProperty) == 1))
            .Select(k => rows ? k.Measure().H : k.Measure().W).DefaultIfEmpty().Max()).ToArray();
        double stars = lengths.Where(l => l.GridUnitType == GridUnitType.Star).Sum(l => l.Value);
        double rest = Math.Max(0, space - sizes.Where((s, i) => lengths[i].GridUnitType != GridUnitType.Star).Sum());
        return sizes.Select((s, i) => lengths[i].GridUnitType == GridUnitType.Star ? rest * lengths[i].Value / stars : s).ToArray();
    }
}

public class StackPanel : Panel
{
    public Orientation Orientation { get; set; }

    internal override void ArrangeCore()
    {
        double offset = 0;
        foreach (FrameworkElement kid in this.Kids)
        {
            (double W, double H) size = kid.Measure();
            bool horizontal = this.Orientation == Orientation.Horizontal;
            kid.Arrange(this.X + (horizontal ? offset : 0), this.Y + (horizontal ? 0 : offset), horizontal ? size.W : this.W, horizontal ? this.H : size.H);
            offset += horizontal ? size.W : size.H;
        }
    }
}

public class Canvas : Panel
{
    public static readonly DependencyProperty LeftProperty = new DependencyProperty(0.0);
    public static readonly DependencyProperty TopProperty = new DependencyProperty(0.0);

    internal override void ArrangeCore()
    {
        foreach (FrameworkElement kid in this.Kids)
        {
            (double W, double H) size = kid.Measure();
            kid.Arrange(this.X + (double)kid.GetValue(LeftProperty), this.Y + (double)kid.GetValue(TopProperty), size.W, size.H);
        }
    }
}

public class Control : FrameworkElement
{
    public Brush Background { get; set; }
}

public class ContentControl : Control
{
    public object Content { get; set; }
}

public class UserControl : ContentControl
{
}

/// <summary>
/// This ScrollViewer has no scroll bars or scroll offset: its content is arranged in the viewer's
/// own slot, unlike Silverlight, where the content can be larger than the viewer and scroll.
/// </summary>
public class ScrollViewer : ContentControl
{
}

public class Button : ContentControl
{
    public event RoutedEventHandler Click;

    internal void OnClick()
    {
        this.Click?.Invoke(this, new RoutedEventArgs());
    }
}

public class TextBlock : FrameworkElement
{
    /// <summary>
    /// Text starts as null here, unlike Silverlight's TextBlock, whose Text defaults to an empty
    /// string.
    /// </summary>
    public string Text { get; set; }
}

public class TextBox : Control
{
    public string Text { get; set; } = string.Empty;
}

public class Image : FrameworkElement
{
    public static readonly DependencyProperty SourceProperty = new DependencyProperty(null);

    public ImageSource Source
    {
        get { return (ImageSource)this.GetValue(SourceProperty); }
        set { this.SetValue(SourceProperty, value); }
    }
}
