/*
 * Wraps an item with a check flag that notifies bindings when either changes. Also defines a tree
 * node type whose children are such checked items, each pointing back to its parent.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using telrara.Objects;

namespace rsk.Views
{
  /// <summary>
  /// Класс используемый для построения списка устройств
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class CheckedListItem<T> : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    public CheckedListItem()
    {
    }

    public CheckedListItem(T item, bool isChecked = false)
    {
      this.item = item;
      this.isChecked = isChecked;
    }
    
    private bool isChecked;
    public bool IsChecked
    {
      get
      {
        return this.isChecked;
      }

      set
      {
        // Raises PropertyChanged on every assignment, even when the value is unchanged.
        this.isChecked = value;
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
        }
      }
    }

    private T item;
    public T Item
    {
      get
      {
        return this.item;
      }

      set
      {
        this.item = value;
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("Item"));
        }
      }
    }
  }

  /// <summary>
  /// Items holds the child nodes and Parent the node above; nothing here keeps the two in step.
  /// </summary>
  class CheckedListItemObject
  {
    public string Name { get; set; }

    public IObject LinkedObject { get; set; }

    public ObservableCollection<CheckedListItem<CheckedListItemObject>> Items { get; set; }
    public CheckedListItemObject Parent { get; set; }
  }
}
