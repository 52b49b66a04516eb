/*
 * Tracks which page is current, marks it through IsCurrentPage, and raises change notifications
 * for IsOnFirstPage and IsOnLastPage each time it moves. Pages are built on the first read of
 * Pages, and the first page becomes current on the first read of CurrentPage. The commands are
 * created once and ask the Can properties every time their CanExecute is queried.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;

namespace ElleVo.Framework.ViewModels
{
    /// <summary>
    /// Base for a configuration wizard: an ordered list of pages, one of them current, with
    /// Back, Next, Finish and Cancel. Subclasses fill <see cref="pages"/> in CreatePages (the list
    /// may grow while the wizard runs), and write the result in OnSave or drop it in OnCancel.
    /// Finish and Cancel set DialogResult and raise CloseRequest for the hosting view.
    /// </summary>
    public abstract class WizardViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Stays null until CreatePages assigns it; while it is null, every read of Pages calls
        /// CreatePages again.
        /// </summary>
        protected ObservableCollection<ConfigurationPageViewModelBase> pages;
        private ConfigurationPageViewModelBase currentPage;
        private RelayCommand moveNextCommand;
        private RelayCommand movePreviousCommand;
        private RelayCommand finishCommand;
        private RelayCommand cancelCommand;

        protected abstract void CreatePages();

        protected abstract void OnSave();

        protected abstract void OnCancel();

        public ObservableCollection<ConfigurationPageViewModelBase> Pages
        {
            get
            {
                if (pages == null)
                {
                    CreatePages();
                }

                return pages;
            }
        }

        public ConfigurationPageViewModelBase CurrentPage
        {
            get
            {
                // The first page is chosen through the setter, so it is flagged as current and the
                // change is announced like any other move.
                if (currentPage == null && Pages != null && Pages.Count > 0)
                {
                    CurrentPage = Pages[0];
                }

                return currentPage;
            }
            private set
            {
                // Setting the page that is already current raises nothing.
                if (value == currentPage)
                {
                    return;
                }

                if (currentPage != null)
                {
                    currentPage.IsCurrentPage = false;
                }

                currentPage = value;

                if (currentPage != null)
                {
                    currentPage.IsCurrentPage = true;
                }

                OnPropertyChanged(nameof(CurrentPage));
                OnPropertyChanged(nameof(IsOnFirstPage));
                OnPropertyChanged(nameof(IsOnLastPage));
            }
        }

        /// <summary>
        /// -1 when there is no current page. For example, with three pages and the second one
        /// current the index is 1, so the wizard is neither on the first page nor on the last.
        /// </summary>
        private int CurrentIndex => CurrentPage == null ? -1 : Pages.IndexOf(CurrentPage);

        public bool IsOnFirstPage => CurrentIndex <= 0;

        /// <summary>
        /// With no pages the index is -1 and Count - 1 is also -1, so this is true; with three
        /// pages and the third current, 2 &gt;= 2 is true as well.
        /// </summary>
        public bool IsOnLastPage => Pages == null || CurrentIndex >= Pages.Count - 1;

        public ICommand MoveNextCommand => moveNextCommand ??= new RelayCommand(_ => MoveNext(), _ => CanMoveNext);

        public ICommand MovePreviousCommand => movePreviousCommand ??= new RelayCommand(_ => MovePrevious(), _ => CanMovePrevious);

        public ICommand FinishCommand => finishCommand ??= new RelayCommand(_ => Finish(), _ => CanFinish);

        /// <summary>
        /// Cancel has no condition, so its command can always run.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ??= new RelayCommand(_ => Cancel());

        /// <summary>
        /// Next needs a later page and a valid current page.
        /// </summary>
        public bool CanMoveNext => !IsOnLastPage && (CurrentPage == null || CurrentPage.IsValid());

        public bool CanMovePrevious => !IsOnFirstPage;

        /// <summary>
        /// Finish needs every page valid.
        /// </summary>
        public bool CanFinish
        {
            get
            {
                if (Pages == null)
                {
                    return false;
                }

                // Checks every page, including pages not yet visited; an empty list passes.
                foreach (var page in Pages)
                {
                    if (!page.IsValid())
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public void MoveNext()
        {
            if (CanMoveNext)
            {
                // Steps by index through Pages, so pages added while the wizard runs are reached
                // in their list order.
                CurrentPage = Pages[CurrentIndex + 1];
            }
        }

        public void MovePrevious()
        {
            if (CanMovePrevious)
            {
                CurrentPage = Pages[CurrentIndex - 1];
            }
        }

        public void Finish()
        {
            if (!CanFinish)
            {
                return;
            }

            // OnSave runs first; if it throws, DialogResult stays unset and no close is requested.
            OnSave();
            DialogResult = true;
            RaiseCloseRequest();
        }

        public void Cancel()
        {
            // Runs whatever the pages hold, valid or not, before the dialog result is set to
            // false.
            OnCancel();
            DialogResult = false;
            RaiseCloseRequest();
        }
    }
}
