/*
 * Provides a Caliburn.Micro screen for choosing two horizontal CRSs, labelled A and B, and hosts a
 * TestProjectedCrsViewModel built from the pair. At construction each CRS is restored from its
 * saved code in the settings. Each later change saves the new code back to the settings and
 * rebuilds the test view model. The configure command opens a dialog that edits the list of
 * available CRSs, then refreshes the list binding and rebuilds the test. Any failure while
 * building the test is swallowed, and the previous TestVM stays in place.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ElleVo.Geodetics.ViewModels;
using ElleVo.Common.Commands;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal sealed class GeodeticCalculatorViewModel : Screen
    {
        private readonly GeodesyModel model;
        private IHorizontalCrs selectedCrsA;
        private IHorizontalCrs selectedCrsB;
        private ImageSource configImageSource;
        private TestProjectedCrsViewModel testVM;

        public GeodeticCalculatorViewModel(GeodesyModel model, bool canChangeCrsB = true)
        {
            this.model = model;

            DisplayName = "Geodetic Calculator";
            // The saved code is matched against CrsCode in the available list; if no entry
            // matches, for example when that CRS was removed from the list, the working CRS is
            // used. A and B can therefore both start as the same CRS.
            selectedCrsA = AvailableHorizontalCrs.FirstOrDefault(i => i.CrsCode == ElleVo.Geodetics.Properties.Settings.Default.GeoCalcCrsAId) ?? Geodesy.Instance.Working;
            selectedCrsB = AvailableHorizontalCrs.FirstOrDefault(i => i.CrsCode == ElleVo.Geodetics.Properties.Settings.Default.GeoCalcCrsBId) ?? Geodesy.Instance.Working;
            SetupTest();
            CanChangeCrsB = canChangeCrsB;
        }

        public IEnumerable<IHorizontalCrs> AvailableHorizontalCrs => Geodesy.Instance.AllAvailableHorizontalCrs;

        public IHorizontalCrs SelectedCrsA
        {
            get => selectedCrsA;
            set
            {
                selectedCrsA = value;
                // A null selection is still kept and passed to SetupTest, but it is not saved, so
                // the last saved code is what loads next time.
                if (selectedCrsA != null)
                {
                    Settings.Default.GeoCalcCrsAId = selectedCrsA.CrsCode;
                    Settings.Default.Save();
                }

                // The test must be rebuilt so that TestVM reflects the new A/B pair.
                SetupTest();
                NotifyOfPropertyChange(nameof(SelectedCrsA));
            }
        }

        public bool CanChangeCrsB { get; set; }

        public IHorizontalCrs SelectedCrsB
        {
            get => selectedCrsB;
            set
            {
                selectedCrsB = value;
                if (selectedCrsB != null)
                {
                    Settings.Default.GeoCalcCrsBId = selectedCrsB.CrsCode;
                    Settings.Default.Save();
                }

                SetupTest();
                NotifyOfPropertyChange(nameof(SelectedCrsB));
            }
        }

        /// <summary>
        /// The icon is loaded on first read and then cached in the field, so later reads return the
        /// same image.
        /// </summary>
        public ImageSource ConfigImageSource => configImageSource ?? (configImageSource = ImageHelpers.GetImage("/ElleVo.ResourceLibrary;component/Images/Img32_32/Preferences.png"));

        private void SetupTest()
        {
            try
            {
                // If construction throws, TestVM keeps its previous value, which is null when this
                // runs from the constructor.
                TestVM = new TestProjectedCrsViewModel(selectedCrsA, selectedCrsB, model, null, "CRS A", "CRS B", false);
            }
            catch
            {
                // ignored
            }
        }

        public TestProjectedCrsViewModel TestVM
        {
            get => testVM;
            set
            {
                testVM = value;
                NotifyOfPropertyChange(nameof(TestVM));
            }
        }

        private RelayCommand configureAvailableCommand;
        public ICommand ConfigureAvailableCommand
        {
            get
            {
                if (configureAvailableCommand == null)
                {
                    configureAvailableCommand = new RelayCommand(param => ConfigureAvailable(), param => CanConfigureAvailable());
                }
                return configureAvailableCommand;
            }
        }

        private void ConfigureAvailable()
        {
            // CanChangeWorking is false, so this dialog edits only the available list and not the
            // working CRS.
            var vm = new ConfigureHorizontalCrsDialogViewModel(model) { CanChangeWorking = false };
            DialogHelper.ShowDialog(vm, null, new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } });

            // Raising the notification makes the bound list read AllAvailableHorizontalCrs again;
            // the current A/B selections are not checked against the new list.
            NotifyOfPropertyChange(nameof(AvailableHorizontalCrs));
            SetupTest();
        }

        public bool CanConfigureAvailable()
        {
            return true;
        }

        private RelayCommand closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(param => Close(), param => CanClose());
                }
                return closeCommand;
            }
        }

        private void Close()
        {
            TryClose(null);
        }

        public bool CanClose()
        {
            return true;
        }
    }
}
