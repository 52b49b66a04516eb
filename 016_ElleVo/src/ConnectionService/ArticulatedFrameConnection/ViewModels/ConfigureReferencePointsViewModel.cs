/*
 * Edits the ordered reference points of one frame configuration as a Caliburn screen, keeping
 * ReferencePoints in the same order as Config.ReferencePoints. Add, insert, remove and the two
 * moves each change the model list and the view-model list at one index, so a position in one is
 * valid in the other. Commands are built lazily and report enablement through the Can methods,
 * where changes to membership require Security.IsSupervisor. UpdateFromModel rebuilds the view
 * models on initialization or after UpdateConfig swaps the FrameConfig, keeping the previous
 * selection when its Id still exists.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
    sealed class ConfigureReferencePointsViewModel : Screen
    {
        /// <summary>
        /// Backing field for SelectedReferencePoint; null means no selection, which disables
        /// insert, remove and both moves.
        /// </summary>
        ReferencePointConfigViewModel selectedReferencePoint;



        public ConfigureReferencePointsViewModel(FrameConfig config)
        {
            // Throws for a null model, whereas UpdateConfig ignores null.
            this.Config = config ?? throw new ArgumentNullException(nameof(config));

            this.DisplayName = "Reference Points";

            this.ReferencePoints =
                new BindableCollection<ReferencePointConfigViewModel>(
                    Config.ReferencePoints.Select(i => new ReferencePointConfigViewModel(i)));
        }



        public FrameConfig Config { get; private set; }

        public BindableCollection<ReferencePointConfigViewModel> ReferencePoints { get; }

        public ReferencePointConfigViewModel SelectedReferencePoint
        {
            get => selectedReferencePoint;
            set
            {
                // Reassigning the current item is a no-op and raises no notification.
                if (selectedReferencePoint == value)
                {
                    return;
                }

                selectedReferencePoint = value;
                NotifyOfPropertyChange(nameof(SelectedReferencePoint));
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return addCommand ??= new RelayCommand(param =>
                {
                    Add();
                },
                param =>
                {
                    return CanAdd();
                });
            }
        }

        public void Add()
        {
            // CreateNext sees the full list, and the new point is appended at the end of both
            // lists and selected.
            var config = ReferencePointConfig.CreateNext(Config.ReferencePoints);

            Config.ReferencePoints.Add(config);

            var viewModel = new ReferencePointConfigViewModel(config);

            ReferencePoints.Add(viewModel);

            SelectedReferencePoint = viewModel;
        }

        public bool CanAdd()
        {
            return Security.IsSupervisor;
        }

        public ICommand InsertCommand
        {
            get
            {
                return insertCommand ??= new RelayCommand(param =>
                {
                    Insert();
                },
                param =>
                {
                    return CanInsert();
                });
            }
        }

        public void Insert()
        {
            // Insert is public, so it re-checks the guard before dereferencing the selection.
            if (!CanInsert())
            {
                return;
            }

            // The new point is derived from the selected one and inserted at its index, so it
            // appears above it: selecting index 1 of 3 puts the new point at 1 and moves the old
            // one to 2.
            var config = ReferencePointConfig.CreateNext(SelectedReferencePoint.Config);
            var index = ReferencePoints.IndexOf(SelectedReferencePoint);

            Config.ReferencePoints.Insert(index, config);
            
            var viewModel = new ReferencePointConfigViewModel(config);

            ReferencePoints.Insert(index, viewModel);

            SelectedReferencePoint = viewModel;
        }

        public bool CanInsert()
        {
            return SelectedReferencePoint != null && Security.IsSupervisor;
        }

        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand ??= new RelayCommand(param =>
                {
                    Remove();
                },
                param =>
                {
                    return CanRemove();
                });
            }
        }

        /// <summary>
        /// Selection moves to the item above the removed one; removing the first item with others
        /// left leaves index -1 and clears the selection.
        /// </summary>
        public void Remove()
        {
            if (SelectedReferencePoint is null)
            {
                return;
            }

            // Removal from the model is by reference; the view-model index is read afterwards,
            // which still works because ReferencePoints has not changed yet.
            Config.ReferencePoints.Remove(SelectedReferencePoint.Config);

            var index = ReferencePoints.IndexOf(SelectedReferencePoint);

            ReferencePoints.RemoveAt(index);

            // For a middle item, removing index 2 of 4 leaves three points and selects index 1.
            index = (index - 1).Clamp(-1, ReferencePoints.Count - 1);

            SelectedReferencePoint = index != -1 ? ReferencePoints[index] : null;
        }

        public bool CanRemove()
        {
            return SelectedReferencePoint != null && Security.IsSupervisor;
        }

        public ICommand MoveUpCommand
        {
            get
            {
                return moveUpCommand ??= new RelayCommand(param =>
                {
                    MoveUp();
                },
                param =>
                {
                    return CanMoveUp();
                });
            }
        }

        void MoveUp()
        {
            if (!CanMoveUp())
            {
                return;
            }

            var index = ReferencePoints.IndexOf(SelectedReferencePoint);

            // IndexOf returns -1 for a selection missing from the list; CanMoveUp allows that, so
            // this check keeps it from moving.
            if (index > 0)
            {
                ReferencePoints.Move(index, index - 1);
                // Swaps the model entries to match Move: at index 3, Config.ReferencePoints[3]
                // gets the former [2] and [2] gets the selected config.
                Config.ReferencePoints[index] = Config.ReferencePoints[index - 1];
                Config.ReferencePoints[index - 1] = SelectedReferencePoint.Config;
            }
        }

        bool CanMoveUp()
        {
            // Reordering checks only the selection and its position, not Security.IsSupervisor.
            return SelectedReferencePoint != null && ReferencePoints.IndexOf(SelectedReferencePoint) != 0;
        }

        public ICommand MoveDownCommand
        {
            get
            {
                return moveDownCommand ??= new RelayCommand(param =>
                {
                    MoveDown();
                },
                param =>
                {
                    return CanMoveDown();
                });
            }
        }

        void MoveDown()
        {
            if (!CanMoveDown())
            {
                return;
            }

            var index = ReferencePoints.IndexOf(SelectedReferencePoint);

            if (index < ReferencePoints.Count - 1)
            {
                ReferencePoints.Move(index, index + 1);
                Config.ReferencePoints[index] = Config.ReferencePoints[index + 1];
                Config.ReferencePoints[index + 1] = SelectedReferencePoint.Config;
            }
        }

        bool CanMoveDown()
        {
            // LastOrDefault() returns null on an empty list, so a stale selection does not throw.
            return SelectedReferencePoint != null && ReferencePoints.LastOrDefault() != SelectedReferencePoint;
        }



        protected override void OnInitialize()
        {
            base.OnInitialize();

            UpdateFromModel();
        }



        public void UpdateFromModel()
        {
            // Read before Clear, since the rebuilt view models are new objects and the old
            // selection can only be found again by Id.
            var selectedId = SelectedReferencePoint?.Config.Id;

            ReferencePoints.Clear();
            ReferencePoints.AddRange(Config.ReferencePoints.Select(i => new ReferencePointConfigViewModel(i)));
            // No previous selection picks the first point, or null if there are none; a selected
            // Id that vanished from the model clears the selection.
            SelectedReferencePoint = selectedId != null
                ? ReferencePoints.FirstOrDefault(i => i.Config.Id == selectedId)
                : ReferencePoints.FirstOrDefault();
        }

        public void UpdateConfig(FrameConfig config)
        {
            // A null FrameConfig leaves the current model and list untouched.
            if (config is null)
            {
                return;
            }

            Config = config;

            UpdateFromModel();
        }



        RelayCommand addCommand;
        RelayCommand insertCommand;
        RelayCommand removeCommand;
        ICommand moveUpCommand;
        RelayCommand moveDownCommand;

    }
}
