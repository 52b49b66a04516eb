/*
 * Backs a popup that lists the map's followable vehicles and sets the chosen one as the map's
 * followed item. The first vehicle is preselected on construction. Follow is enabled only while an
 * item is selected, Cancel is always enabled, and both close the window.
 */
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Maps3D.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.Maps3D.ViewModels
{
   internal class FollowViewModel : WindowBase
   {
      private Map3D map3D;

      private Vehicle3DModel selectedItem;

      private RelayCommand followCommand;
      private RelayCommand cancelCommand;

      /// <summary>
      /// If the map has no vehicles, SelectedItem starts as null, which keeps Follow disabled.
      /// </summary>
      public FollowViewModel(Map3D map3d)
      {
         map3D = map3d;

         // set the selected item
         SelectedItem = Items.FirstOrDefault();
      }

      /// <summary>
      /// Filtered fresh on each access, so it reflects the map's current followable items.
      /// </summary>
      public IEnumerable<Vehicle3DModel> Items => map3D.FollowableItems.OfType<Vehicle3DModel>();

      public Vehicle3DModel SelectedItem
      {
         get => selectedItem;
         set
         {
            selectedItem = value;
            NotifyOfPropertyChange("SelectedItem");
         }
      }

      public ICommand FollowCommand
      {
         get
         {
            // Created on first access and reused afterwards, so bindings always get the same
            // command instance.
            if (followCommand == null)
            {
               followCommand = new RelayCommand(
                  param => Follow(),
                  param => CanFollow()
               );
            }

            return followCommand;
         }
      }

      private void Follow()
      {
         map3D.FollowedItem = SelectedItem;
         TryClose();
      }

      public bool CanFollow()
      {
         return SelectedItem != null;
      }

      public ICommand CancelCommand
      {
         get
         {
            if (cancelCommand == null)
            {
               cancelCommand = new RelayCommand(
                  param => Cancel(),
                  param => CanCancel()
               );
            }

            return cancelCommand;
         }
      }

      private void Cancel()
      {
         TryClose();
      }

      public bool CanCancel()
      {
         return true;
      }
   }
}
