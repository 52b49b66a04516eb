/*
 * Manages the ordered list of frames in an articulated-frame configuration as a Caliburn screen.
 * Frames holds one FrameConfigViewModel per entry of Config.Frames, and add, insert, remove and
 * both moves change the two lists at the same index, so their orders stay equal. Each command is
 * built on first read and asks the matching Can method for enablement; adding, inserting and
 * removing need Security.IsSupervisor, while reordering needs only a selection. UpdateFromModel
 * runs from OnInitialize and UpdateConfig, rebuilds Frames from the model and restores the
 * selection by frame Id.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using Config = ElleVo.ConnectionService.ArticulatedFrameConnection.Models.Config;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
    sealed class ConfigureFramesViewModel : Screen
    {
        FrameConfigViewModel selectedFrame;



        public ConfigureFramesViewModel(Config config)
        {
            // A null model fails at construction, so every later member can read Config without a
            // check.
            this.Config = config ?? throw new ArgumentNullException(nameof(config));

            this.DisplayName = "Frames";

            this.Frames =
                new BindableCollection<FrameConfigViewModel>(
                    Config.Frames.Select(i => new FrameConfigViewModel(i)));
        }



        public Config Config { get; private set; }

        public BindableCollection<FrameConfigViewModel> Frames { get; }

        /// <summary>
        /// Setting the same instance again raises no change notification.
        /// </summary>
        public FrameConfigViewModel SelectedFrame
        {
            get => selectedFrame;
            set
            {
                if (selectedFrame == value)
                {
                    return;
                }

                selectedFrame = value;
                NotifyOfPropertyChange(nameof(SelectedFrame));
            }
        }

        public ICommand AddCommand
        {
            get
            {
                // Built once on first read and then reused from the field, so bindings keep the
                // same command object.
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
            // The new entry is created from the whole list and appended, so it lands last in both
            // lists and becomes the selection.
            var config = FrameConfig.CreateNext(Config.Frames);
            
            Config.Frames.Add(config);

            var viewModel = new FrameConfigViewModel(config);

            Frames.Add(viewModel);

            SelectedFrame = viewModel;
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
            // Insert is public, so it repeats the guard before the code below dereferences
            // SelectedFrame.
            if (!CanInsert())
            {
                return;
            }

            // The new entry is derived from the selected frame and placed at its index, pushing
            // the selected one down: with the selection at 2, the new frame takes 2 and the old
            // one moves to 3.
            var config = FrameConfig.CreateNext(SelectedFrame.Config);
            var index = Frames.IndexOf(SelectedFrame);

            Config.Frames.Insert(index, config);
            
            var viewModel = new FrameConfigViewModel(config);

            Frames.Insert(index, viewModel);

            SelectedFrame = viewModel;
        }

        public bool CanInsert()
        {
            return SelectedFrame != null && Security.IsSupervisor;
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

        public void Remove()
        {
            if (SelectedFrame is null)
            {
                return;
            }

            // The model entry is removed by reference first; the view-model index is read
            // afterwards, while Frames still holds the selected item.
            Config.Frames.Remove(SelectedFrame.Config);

            var index = Frames.IndexOf(SelectedFrame);

            Frames.RemoveAt(index);

            // Selection moves to the item above: removing index 3 of 5 selects index 2, while
            // removing index 0, or the last remaining frame, gives -1 and clears it.
            index = (index - 1).Clamp(-1, Frames.Count - 1);

            if (index != -1)
            {
                SelectedFrame = Frames[index];
            }
            else
            {
                SelectedFrame = null;
            }
        }

        public bool CanRemove()
        {
            return SelectedFrame != null && Security.IsSupervisor;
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

            var index = Frames.IndexOf(SelectedFrame);

            // A selection absent from Frames gives IndexOf -1, which CanMoveUp lets through; this
            // check turns that case into a no-op.
            if (index > 0)
            {
                Frames.Move(index, index - 1);
                // Swapping the two model entries mirrors the Move above: for index 2,
                // Config.Frames[2] takes the former [1] and [1] takes the selected config.
                Config.Frames[index] = Config.Frames[index - 1];
                Config.Frames[index - 1] = SelectedFrame.Config;
            }
        }

        bool CanMoveUp()
        {
            return SelectedFrame != null && Frames.IndexOf(SelectedFrame) != 0;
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

            var index = Frames.IndexOf(SelectedFrame);

            if (index < Frames.Count - 1)
            {
                Frames.Move(index, index + 1);
                // Mirrors the view-model Move by swapping the model entries at index and index +
                // 1.
                Config.Frames[index] = Config.Frames[index + 1];
                Config.Frames[index + 1] = SelectedFrame.Config;
            }
        }

        bool CanMoveDown()
        {
            return SelectedFrame != null && Frames.Last() != SelectedFrame;
        }



        protected override void OnInitialize()
        {
            base.OnInitialize();

            UpdateFromModel();
        }



        public void UpdateFromModel()
        {
            // The Id is captured before Clear because the rebuilt view models are new instances
            // and can only be matched by Id.
            var selectedId = SelectedFrame?.Config.Id;

            Frames.Clear();
            Frames.AddRange(Config.Frames.Select(i => new FrameConfigViewModel(i)));
            // With no previous selection the first frame is chosen, or null on an empty list; a
            // previous Id that no longer exists leaves nothing selected.
            SelectedFrame = selectedId != null
                            ? Frames.FirstOrDefault(i => i.Config.Id == selectedId)
                            : Frames.FirstOrDefault();
        }

        public void UpdateConfig(Config config)
        {
            // A null argument is ignored and the current model stays in place.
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
