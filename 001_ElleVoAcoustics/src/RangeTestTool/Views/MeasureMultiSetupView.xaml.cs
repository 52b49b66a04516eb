/*
 * Code-behind for the multi-beacon setup control, which makes the beacon box split its entries on
 * newlines.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.Acoustics.RangeTestTool.Views
{
    /// <summary>
    /// Interaction logic for MeasureMultiSetupView.xaml
    /// </summary>
    public partial class MeasureMultiSetupView : UserControl
    {
        public MeasureMultiSetupView()
        {
            InitializeComponent();
            // This has to follow InitializeComponent, which creates beaconCB from the markup.
            beaconCB.Delimiter = Environment.NewLine;
        }
    }
}
