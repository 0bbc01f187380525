/*
 * Checks that a property change on a held item is raised as a Replace at that item's index, and
 * that removed or cleared items stop raising anything.
 */
using JallaLin.Helpers;
using System.Collections.Specialized;
using Xunit;

namespace MiveNo.Tests.JallaLin
{
  public class TrulyObservableCollectionTests
  {
    private class Item : NotifyPropertyChangedBase
    {
    }

    [Fact]
    public void ItemEdits_RaiseAReplaceAtTheItem_OnlyWhileItIsHeld()
    {
      var kept = new Item();
      var removed = new Item();
      var cleared = new Item();
      var collection = new TrulyObservableCollection<Item>(new[] { removed, kept });
      NotifyCollectionChangedEventArgs raised = null;
      collection.CollectionChanged += (sender, e) => raised = e;

      kept.SetPropertyChanged("Name");
      Assert.Equal(NotifyCollectionChangedAction.Replace, raised.Action);
      // Index 1 because the constructor received removed before kept.
      Assert.Equal(1, raised.NewStartingIndex);
      Assert.Same(kept, raised.NewItems[0]);

      collection.Remove(removed);
      collection.Add(cleared);
      collection.Clear();
      // Reset so that only events raised after Remove and Clear are seen, including from an item
      // added and then cleared.
      raised = null;
      removed.SetPropertyChanged("Name");
      cleared.SetPropertyChanged("Name");
      Assert.Null(raised);
    }
  }
}
