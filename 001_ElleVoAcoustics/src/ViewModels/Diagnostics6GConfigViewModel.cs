/*
 * Presents a Diag6GFlags value as one bool property per flag for checkbox binding. Each bool
 * setter sets or clears its bit through UpdateFlag, which then raises a change notice for all
 * properties so every bound box reads the shared value again. IsEnabled groups four flags: it
 * reads true only when XC, SNR, DBV and IFL are all set, and writing it sets or clears those four
 * together.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.ViewModel;

namespace ElleVo.Acoustics.ViewModels
{
    public class Diagnostics6GConfigViewModel : BindableObject
    {
        private Diag6GFlags diagFlags;


        public Diagnostics6GConfigViewModel(Diag6GFlags diagFlags)
        {
            this.diagFlags= diagFlags;
        }

        public Diag6GFlags Diag6GFlags
        {
            get => diagFlags;
            set
            {
                if (value != diagFlags)
                {
                    diagFlags = value;
                    RaisePropertyChanged(nameof(Diag6GFlags));
                    // An empty property name tells WPF bindings that all properties changed, so
                    // every Has property updates after the whole value is replaced.
                    RaisePropertyChanged("");
                }
            }
        }

        public bool HasXC
        {
            get => diagFlags.HasFlag(Diag6GFlags.XC);
            set => UpdateFlag(Diag6GFlags.XC, value);
        }
        public bool HasSNR
        {
            get => diagFlags.HasFlag(Diag6GFlags.SNR);
            set => UpdateFlag(Diag6GFlags.SNR, value);
        }
        public bool HasDBV
        {
            get => diagFlags.HasFlag(Diag6GFlags.DBV);
            set => UpdateFlag(Diag6GFlags.DBV, value);
        }
        public bool HasSINR
        {
            get => diagFlags.HasFlag(Diag6GFlags.SINR);
            set => UpdateFlag(Diag6GFlags.SINR, value);
        }
        public bool HasSL
        {
            get => diagFlags.HasFlag(Diag6GFlags.SL);
            set => UpdateFlag(Diag6GFlags.SL, value);
        }
        public bool HasDOP
        {
            get => diagFlags.HasFlag(Diag6GFlags.DOP);
            set => UpdateFlag(Diag6GFlags.DOP, value);
        }
        public bool HasTEL
        {
            get => diagFlags.HasFlag(Diag6GFlags.TEL);
            set => UpdateFlag(Diag6GFlags.TEL, value);
        }
        public bool HasFEC
        {
            get => diagFlags.HasFlag(Diag6GFlags.FEC);
            set => UpdateFlag(Diag6GFlags.FEC, value);
        }
        public bool HasCRP
        {
            get => diagFlags.HasFlag(Diag6GFlags.CRP);
            set => UpdateFlag(Diag6GFlags.CRP, value);
        }
        public bool HasE
        {
            get => diagFlags.HasFlag(Diag6GFlags.E); 
            set => UpdateFlag(Diag6GFlags.E, value);
        }
        public bool HasIFL
        {
            get => diagFlags.HasFlag(Diag6GFlags.IFL);
            set => UpdateFlag(Diag6GFlags.IFL, value);
        }

        public bool IsEnabled
        {
            // HasFlag with a combined mask is true only when every bit of the mask is set, so one
            // missing flag of the four reads as false.
            get => diagFlags.HasFlag(Diag6GFlags.XC | Diag6GFlags.SNR | Diag6GFlags.DBV | Diag6GFlags.IFL);
            set
            {
                UpdateFlag(Diag6GFlags.XC | Diag6GFlags.SNR | Diag6GFlags.DBV | Diag6GFlags.IFL, value);
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        private void UpdateFlag(Diag6GFlags flag, bool isSet)
        {
            if (isSet)
                diagFlags |= flag;
            else
                diagFlags &= ~flag;
            RaisePropertyChanged(string.Empty);
        }
    }
}
