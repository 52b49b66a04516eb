/*
 * Abstract base that reacts to maps being added to or removed from the shared Map3DCollection. The
 * constructor subscribes to its change event and Dispose unsubscribes. Subclasses must implement
 * OnMapAdded and may override OnMapRemoved.
 */
using ElleVo.Maps3D.Models;
using System;
using System.Collections.Specialized;
using System.Windows.Controls;

namespace ElleVo.Maps3D.ViewModels
{
   public abstract class Map3DCollectionViewModel : IDisposable
   {
      bool handlerRegistered = false;
      public Map3DCollectionViewModel()
      {
         if (!handlerRegistered)
         {
            handlerRegistered = true;
            Map3DCollection.Instance.CollectionChanged += OnMapCollectionChanged;
         }
      }

      /// <summary>
      /// Only Add and Remove actions are handled; other change actions are ignored.
      /// </summary>
      protected virtual void OnMapCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         if (e.Action == NotifyCollectionChangedAction.Add)
         {
            foreach (Map3D map in e.NewItems)
            {
               // An exception for one map is caught and discarded, so the remaining maps in the
               // same change are still processed.
               try
               {
                  OnMapAdded(map);
               }
               catch
               {

               }
            }
         }
         else if (e.Action == NotifyCollectionChangedAction.Remove)
         {
            foreach (Map3D map in e.OldItems)
            {
               try
               {
                  RemoveMap(map);
               }
               catch
               {

               }
            }
         }
      }

      protected virtual void OnMapRemoved(Map3D map)
      {

      }

      /// <summary>
      /// Removal goes through OnMapRemoved, which does nothing unless a subclass overrides it.
      /// </summary>
      protected void RemoveMap(Map3D map)
      {
         OnMapRemoved(map);
      }

      protected abstract void OnMapAdded(Map3D map);


      public virtual void Dispose()
      {
         Map3DCollection.Instance.CollectionChanged -= OnMapCollectionChanged;
      }

    
   }
}
