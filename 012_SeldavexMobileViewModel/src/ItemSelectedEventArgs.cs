/*
 * Defines immutable payload types for view-model events: item selection, collection scrolling,
 * favorite toggling, errors, item image loads, item favorite-status loads and inspector interval
 * changes. Each type receives all its values once in its constructor and exposes them through
 * private-setter or getter-only properties. Nothing here validates or relates the values to each
 * other.
 */
using System;

namespace Seldavex.Mobile.ViewModel
{
  /// <summary>
  /// The type parameter lets the same payload serve any item type. The index and the item are
  /// stored as given, with no check that they refer to the same entry.
  /// </summary>
  public sealed class ItemSelectedEventArgs<T>
  {
    public ItemSelectedEventArgs(int selectedIndex, T selectedItem)
    {
      this.SelectedIndex = selectedIndex;
      this.SelectedItem = selectedItem;
    }

    public int SelectedIndex { get; private set; }
    public T SelectedItem { get; private set; }
  }

  public sealed class CollectionScrolledEventArgs
  {
    public CollectionScrolledEventArgs(float distance, bool scrollingUp)
    {
      this.ScrollDistance = distance;
      this.IsScrollingUp = scrollingUp;
    }

    /// <summary>
    /// The distance is stored as passed; the direction is carried separately in IsScrollingUp.
    /// </summary>
    public float ScrollDistance { get; private set; }
    public bool IsScrollingUp { get; private set; }
  }

  public sealed class FavoriteSelectionChangeEventArgs
  {
    public FavoriteSelectionChangeEventArgs(bool favoriteSelected)
    {
      this.IsFavoriteSelected = favoriteSelected;
    }
    public bool IsFavoriteSelected { get; private set; }
  }

  public sealed class ErrorEventArgs
  {
    public ErrorEventArgs(Exception exception, ErrorDisplayInfo errorDisplayInfo)
    {
      this.Exception = exception;
      this.ErrorDisplayInfo = errorDisplayInfo;
    }

    public Exception Exception { get; private set; }
    public ErrorDisplayInfo ErrorDisplayInfo { get; private set; }
  }

  public sealed class ItemImageLoadedEventArgs
  {
    public ItemImageLoadedEventArgs(int itemIndex, Seldavex.Mobile.Domain.IImage image)
    {
      this.ItemIndex = itemIndex;
      this.Image = image;
    }

    public int ItemIndex { get; private set; }
    public Seldavex.Mobile.Domain.IImage Image { get; private set; }
  }

  public sealed class ItemFavoriteStatusLoadedEventArgs
  {
    /// <summary>
    /// The nullable status allows a load result with no known value. This constructor always leaves
    /// Exception null.
    /// </summary>
    public ItemFavoriteStatusLoadedEventArgs(int itemIndex, bool? isFavorite)
    {
      ItemIndex = itemIndex;
      IsFavorite = isFavorite;
      Exception = null;
    }

    /// <summary>
    /// This overload stores a definite status together with an exception, so a failed load still
    /// carries a status value.
    /// </summary>
    public ItemFavoriteStatusLoadedEventArgs(int itemIndex, bool isFavorite, Exception exception)
    {
      ItemIndex = itemIndex;
      IsFavorite = isFavorite;
      Exception = exception;
    }

    public int ItemIndex { get; private set; }
    public bool? IsFavorite { get; private set; }
    public Exception Exception { get; private set; }
  }

  /// <summary>
  /// The index, duration and display string are stored as passed; nothing here keeps them
  /// consistent.
  /// </summary>
  public sealed class SheetInspectorIntervalChangedEventArgs
  {
    public int IntervalIndex { get; }
    public TimeSpan Interval { get; }
    public string IntervalString { get; }

    public SheetInspectorIntervalChangedEventArgs(int intervalIndex, TimeSpan interval, string intervalString)
    {
      this.IntervalIndex = intervalIndex;
      this.Interval = interval;
      this.IntervalString = intervalString;
    }
  }
}
