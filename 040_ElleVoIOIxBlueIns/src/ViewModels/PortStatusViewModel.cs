/*
 * Turns the status bits of a StatusDataSentence into bindable values for a port status display: an
 * activity flag for each input, Ethernet and pulse channel, a colour and text for each port, and
 * one overall colour. Update is the single entry point. It reads sentence.LsbStatus once per
 * activity flag, then passes the same bit set to SetOverallStatus and to the seven per-port
 * setters. Each setter writes its result through a public property, so bound views receive change
 * notifications. Port and overall colours start Red, and SystemStatusViewModel supplies the shared
 * Red, Yellow and Green brushes.
 */
using System;
using System.Windows.Media;
using ElleVo.Common.ViewModel;
using ElleVo.IO.IxBlueIns.DataSentences;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    /// <summary>
    /// Every property setter below stores the value and raises a change notification without
    /// comparing it to the old value, so assigning the same value again still notifies bound views.
    /// </summary>
    public class PortStatusViewModel : BindableObject
    {
        /// <summary>
        /// Text shown for a port whose error and full bits are all clear; the Ethernet port uses it
        /// too when ETHERNET_PORT_FULL is clear.
        /// </summary>
        const string OkMessage = "Ok";
        const string InputErrorMessage = "Input Error";
        const string OutputFullMessage = "Output Full";
        /// <summary>
        /// Combined colour for all ports, chosen by SetOverallStatus and holding Red until the
        /// first non-null sentence.
        /// </summary>
        Brush overallStatus;
        /// <summary>
        /// One colour per port (A to E, R and Ethernet), written only by the matching Set...Status
        /// method.
        /// </summary>
        Brush portA;
        Brush portB;
        Brush portC;
        Brush portD;
        Brush portE;
        Brush portR;
        Brush portEth;
        /// <summary>
        /// Per-port text shown beside the colour: either OkMessage or the raised flags joined
        /// together, such as "Input Error Output Full ".
        /// </summary>
        string portRStatus;
        string portAStatus;
        string portBStatus;
        string portCStatus;
        string portDStatus;
        string portEStatus;
        string ethernetStatus;
        /// <summary>
        /// Activity flags copied directly from single LsbStatus bits on each Update and set to
        /// false when Update receives null; they do not depend on the error bits.
        /// </summary>
        bool inputRActivity;
        bool inputAActivity;
        bool inputBActivity;
        bool inputCActivity;
        bool inputDActivity;
        bool inputEActivity;
        bool ethernetActivity;
        bool pulseAActivity;
        bool pulseBActivity;
        bool pulseCActivity;
        bool pulseDActivity;

        /// <summary>
        /// Every colour starts Red, so all ports read as faulted until a sentence has been
        /// processed, while the status texts stay null until then.
        /// </summary>
        public PortStatusViewModel()
        {
            this.overallStatus = SystemStatusViewModel.Red;
            this.portA = SystemStatusViewModel.Red;
            this.portB = SystemStatusViewModel.Red;
            this.portC = SystemStatusViewModel.Red;
            this.portD = SystemStatusViewModel.Red;
            this.portE = SystemStatusViewModel.Red;
            this.portR = SystemStatusViewModel.Red;
            this.portEth = SystemStatusViewModel.Red;
        }

        public string PortRStatus
        {
            get => this.portRStatus;
            set
            {
                this.portRStatus = value;
                this.NotifyOfPropertyChange(nameof(PortRStatus));
            }
        }

        public string PortAStatus
        {
            get => this.portAStatus;
            set
            {
                this.portAStatus = value;
                this.NotifyOfPropertyChange(nameof(PortAStatus));
            }
        }

        public string PortBStatus
        {
            get => this.portBStatus;
            set
            {
                this.portBStatus = value;
                this.NotifyOfPropertyChange(nameof(PortBStatus));
            }
        }

        public string PortCStatus
        {
            get => this.portCStatus;
            set
            {
                this.portCStatus = value;
                this.NotifyOfPropertyChange(nameof(PortCStatus));
            }
        }

        public string PortDStatus
        {
            get => this.portDStatus;
            set
            {
                this.portDStatus = value;
                this.NotifyOfPropertyChange(nameof(PortDStatus));
            }
        }

        public string PortEStatus
        {
            get => this.portEStatus;
            set
            {
                this.portEStatus = value;
                this.NotifyOfPropertyChange(nameof(PortEStatus));
            }
        }

        /// <summary>
        /// Text for the Ethernet port, which only ETHERNET_PORT_FULL affects, so it is either
        /// OkMessage or "Port Full ".
        /// </summary>
        public string EthernetStatus
        {
            get => this.ethernetStatus;
            set
            {
                this.ethernetStatus = value;
                this.NotifyOfPropertyChange(nameof(EthernetStatus));
            }
        }

        public bool InputRActivity
        {
            get => this.inputRActivity;
            set
            {
                this.inputRActivity = value;
                this.NotifyOfPropertyChange(nameof(InputRActivity));
            }
        }

        public bool InputAActivity
        {
            get => this.inputAActivity;
            set
            {
                this.inputAActivity = value;
                this.NotifyOfPropertyChange(nameof(InputAActivity));
            }
        }

        public bool InputBActivity
        {
            get => this.inputBActivity;
            set
            {
                this.inputBActivity = value;
                this.NotifyOfPropertyChange(nameof(InputBActivity));
            }
        }

        public bool InputCActivity
        {
            get => this.inputCActivity;
            set
            {
                this.inputCActivity = value;
                this.NotifyOfPropertyChange(nameof(InputCActivity));
            }
        }

        public bool InputDActivity
        {
            get => this.inputDActivity;
            set
            {
                this.inputDActivity = value;
                this.NotifyOfPropertyChange(nameof(InputDActivity));
            }
        }

        public bool InputEActivity
        {
            get => this.inputEActivity;
            set
            {
                this.inputEActivity = value;
                this.NotifyOfPropertyChange(nameof(InputEActivity));
            }
        }

        public bool EthernetActivity
        {
            get => this.ethernetActivity;
            set
            {
                this.ethernetActivity = value;
                this.NotifyOfPropertyChange(nameof(EthernetActivity));
            }
        }

        /// <summary>
        /// Pulse activity covers four channels, A to D, with no pulse E.
        /// </summary>
        public bool PulseAActivity
        {
            get => this.pulseAActivity;
            set
            {
                this.pulseAActivity = value;
                this.NotifyOfPropertyChange(nameof(PulseAActivity));
            }
        }

        public bool PulseBActivity
        {
            get => this.pulseBActivity;
            set
            {
                this.pulseBActivity = value;
                this.NotifyOfPropertyChange(nameof(PulseBActivity));
            }
        }

        public bool PulseCActivity
        {
            get => this.pulseCActivity;
            set
            {
                this.pulseCActivity = value;
                this.NotifyOfPropertyChange(nameof(PulseCActivity));
            }
        }

        public bool PulseDActivity
        {
            get => this.pulseDActivity;
            set
            {
                this.pulseDActivity = value;
                this.NotifyOfPropertyChange(nameof(PulseDActivity));
            }
        }

        public Brush PortA
        {
            get => this.portA;
            set
            {
                this.portA = value;
                this.NotifyOfPropertyChange(nameof(PortA));
            }
        }

        public Brush PortB
        {
            get => this.portB;
            set
            {
                this.portB = value;
                this.NotifyOfPropertyChange(nameof(PortB));
            }
        }

        public Brush PortC
        {
            get => this.portC;
            set
            {
                this.portC = value;
                this.NotifyOfPropertyChange(nameof(PortC));
            }
        }

        public Brush PortD
        {
            get => this.portD;
            set
            {
                this.portD = value;
                this.NotifyOfPropertyChange(nameof(PortD));
            }
        }

        public Brush PortE
        {
            get => this.portE;
            set
            {
                this.portE = value;
                this.NotifyOfPropertyChange(nameof(PortE));
            }
        }

        public Brush PortR
        {
            get => this.portR;
            set
            {
                this.portR = value;
                this.NotifyOfPropertyChange(nameof(PortR));
            }
        }

        public Brush PortEth
        {
            get => this.portEth;
            set
            {
                this.portEth = value;
                this.NotifyOfPropertyChange(nameof(PortEth));
            }
        }

        /// <summary>
        /// Summary colour that SetOverallStatus sets to Red, Yellow or Green from the same bits as
        /// the port colours.
        /// </summary>
        public Brush OverallStatus
        {
            get => this.overallStatus;
            set
            {
                this.overallStatus = value;
                this.NotifyOfPropertyChange(nameof(OverallStatus));
            }
        }

        /// <summary>
        /// Applies one status sentence. A null sentence means no data, and then only the eleven
        /// activity flags are cleared, while the port colours, the port texts and the overall
        /// colour keep their last values.
        /// </summary>
        public void Update(StatusDataSentence sentence)
        {

            if (sentence == null)
            {
                this.InputRActivity = false;
                this.InputAActivity = false;
                this.InputBActivity = false;
                this.InputCActivity = false;
                this.InputDActivity = false;
                this.InputEActivity = false;
                this.EthernetActivity = false;
                this.PulseAActivity = false;
                this.PulseBActivity = false;
                this.PulseCActivity = false;
                this.PulseDActivity = false;
                return;
            }

            // Each flag is true when the named LsbStatus bit is set, because HasFlag returns true
            // when every bit of its argument is present in the value.
            this.InputRActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.INPUT_R_ACTIVITY);
            this.InputAActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.INPUT_A_ACTIVITY);
            this.InputBActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.INPUT_B_ACTIVITY);
            this.InputCActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.INPUT_C_ACTIVITY);
            this.InputDActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.INPUT_D_ACTIVITY);
            this.InputEActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.INPUT_E_ACTIVITY);
            this.EthernetActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.ETHERNET_PORT_ACTIVITY);
            this.PulseAActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.PULSE_IN_A_ACTIVITY);
            this.PulseBActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.PULSE_IN_B_ACTIVITY);
            this.PulseCActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.PULSE_IN_C_ACTIVITY);
            this.PulseDActivity = sentence.LsbStatus.HasFlag(StatusDataSentence.LsbBits.PULSE_IN_D_ACTIVITY);

            // Colours and texts are derived after the activity flags from the same LsbStatus
            // value. The setters read only their argument, so their order affects only the order
            // of change notifications.
            this.SetOverallStatus(sentence.LsbStatus);
            this.SetPortAStatus(sentence.LsbStatus);
            this.SetPortBStatus(sentence.LsbStatus);
            this.SetPortCStatus(sentence.LsbStatus);
            this.SetPortDStatus(sentence.LsbStatus);
            this.SetPortEStatus(sentence.LsbStatus);
            this.SetPortRStatus(sentence.LsbStatus);
            this.SetPortEthStatus(sentence.LsbStatus);
        }


        /// <summary>
        /// Checks eleven bits: the input error and output full bits of ports A to E, plus
        /// ETHERNET_PORT_FULL. The result is Red only when all eleven are set at once, Yellow when
        /// at least one is set, and Green when none is. Port R's bits are not checked, so
        /// SERIAL_IN_R_ERR alone leaves the colour Green. For example, INPUT_A_ERR alone gives
        /// Yellow.
        /// </summary>
        void SetOverallStatus(StatusDataSentence.LsbBits bits)
        {
            if ((bits.HasFlag(StatusDataSentence.LsbBits.INPUT_A_ERR))
                && (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_A_FULL))
                && (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_B_ERR))
                && (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_B_FULL))
                && (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_C_ERR))
                && (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_C_FULL))
                && (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_D_ERR))
                && (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_D_FULL))
                && (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_E_ERR))
                && (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_E_FULL))
                && (bits.HasFlag(StatusDataSentence.LsbBits.ETHERNET_PORT_FULL)))
            {
                this.OverallStatus = SystemStatusViewModel.Red;
                return;
            }

            // This point is reached only when not all eleven bits are set, so any single set bit
            // gives Yellow.
            if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_A_ERR)
                || (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_A_FULL))
                || (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_B_ERR))
                || (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_B_FULL))
                || (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_C_ERR))
                || (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_C_FULL))
                || (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_D_ERR))
                || (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_D_FULL))
                || (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_E_ERR))
                || (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_E_FULL))
                || (bits.HasFlag(StatusDataSentence.LsbBits.ETHERNET_PORT_FULL)))
            {
                this.OverallStatus = SystemStatusViewModel.Yellow;
                return;
            }

            // None of the eleven checked bits is set.
            this.OverallStatus = SystemStatusViewModel.Green;
        }

        /// <summary>
        /// Starts with Green and empty text. If either A bit is set, the colour becomes Red and the
        /// text lists each raised flag; otherwise the text is OkMessage. With INPUT_A_ERR and
        /// OUTPUT_A_FULL both set, the text is "Input Error Output Full " with a trailing space,
        /// and with only OUTPUT_A_FULL it is "Output Full ".
        /// </summary>
        void SetPortAStatus(StatusDataSentence.LsbBits bits)
        {
            Brush setColor = SystemStatusViewModel.Green;
            string setText = String.Empty;
            if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_A_ERR)
                || bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_A_FULL))
            {
                if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_A_ERR))
                {
                    setText = "Input Error ";
                    setColor = SystemStatusViewModel.Red;
                }

                if (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_A_FULL))
                {
                    // The text is appended rather than assigned, so both messages appear when both
                    // bits are set.
                    setText += "Output Full ";
                    setColor = SystemStatusViewModel.Red;
                }
            }
            else
            {
                setText = OkMessage;
            }

            // The colour is assigned before the text, so the Brush notification is raised first.
            this.PortA = setColor;
            this.PortAStatus = setText;
        }

        /// <summary>
        /// Same logic as SetPortAStatus, driven by INPUT_B_ERR and OUTPUT_B_FULL.
        /// </summary>
        void SetPortBStatus(StatusDataSentence.LsbBits bits)
        {
            Brush setColor = SystemStatusViewModel.Green;
            string setText = String.Empty;
            if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_B_ERR)
                || bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_B_FULL))
            {
                if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_B_ERR))
                {
                    setText = "Input Error ";
                    setColor = SystemStatusViewModel.Red;
                }

                if (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_B_FULL))
                {
                    setText += "Output Full ";
                    setColor = SystemStatusViewModel.Red;
                }
            }
            else
            {
                setText = OkMessage;
            }

            this.PortB = setColor;
            this.PortBStatus = setText;
        }

        /// <summary>
        /// Same logic as SetPortAStatus, driven by INPUT_C_ERR and OUTPUT_C_FULL.
        /// </summary>
        void SetPortCStatus(StatusDataSentence.LsbBits bits)
        {
            Brush setColor = SystemStatusViewModel.Green;
            string setText = String.Empty;
            if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_C_ERR)
                || bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_C_FULL))
            {
                if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_C_ERR))
                {
                    setText = "Input Error ";
                    setColor = SystemStatusViewModel.Red;
                }

                if (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_C_FULL))
                {
                    setText += "Output Full ";
                    setColor = SystemStatusViewModel.Red;
                }
            }
            else
            {
                setText = OkMessage;
            }

            this.PortC = setColor;
            this.PortCStatus = setText;
        }

        /// <summary>
        /// Same logic as SetPortAStatus, driven by INPUT_D_ERR and OUTPUT_D_FULL.
        /// </summary>
        void SetPortDStatus(StatusDataSentence.LsbBits bits)
        {
            Brush setColor = SystemStatusViewModel.Green;
            string setText = String.Empty;
            if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_D_ERR)
                || bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_D_FULL))
            {
                if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_D_ERR))
                {
                    setText = "Input Error ";
                    setColor = SystemStatusViewModel.Red;
                }

                if (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_D_FULL))
                {
                    setText += "Output Full ";
                    setColor = SystemStatusViewModel.Red;
                }
            }
            else
            {
                setText = OkMessage;
            }

            this.PortD = setColor;
            this.PortDStatus = setText;
        }

        /// <summary>
        /// Same logic as SetPortAStatus, driven by INPUT_E_ERR and OUTPUT_E_FULL.
        /// </summary>
        void SetPortEStatus(StatusDataSentence.LsbBits bits)
        {
            Brush setColor = SystemStatusViewModel.Green;
            string setText = String.Empty;
            if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_E_ERR)
                || bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_E_FULL))
            {
                if (bits.HasFlag(StatusDataSentence.LsbBits.INPUT_E_ERR))
                {
                    setText = "Input Error ";
                    setColor = SystemStatusViewModel.Red;
                }

                if (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_E_FULL))
                {
                    setText += "Output Full ";
                    setColor = SystemStatusViewModel.Red;
                }
            }
            else
            {
                setText = OkMessage;
            }

            this.PortE = setColor;
            this.PortEStatus = setText;
        }

        /// <summary>
        /// Same rules as SetPortAStatus, applied to the R flags.
        /// </summary>
        void SetPortRStatus(StatusDataSentence.LsbBits bits)
        {
            Brush setColor = SystemStatusViewModel.Green;
            string setText = String.Empty;
            // Port R's input error bit is SERIAL_IN_R_ERR rather than an INPUT_R flag, and this
            // pair is the one that SetOverallStatus does not check.
            if (bits.HasFlag(StatusDataSentence.LsbBits.SERIAL_IN_R_ERR)
                || bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_R_FULL))
            {
                if (bits.HasFlag(StatusDataSentence.LsbBits.SERIAL_IN_R_ERR))
                {
                    setText = "Input Error ";
                    setColor = SystemStatusViewModel.Red;
                }

                if (bits.HasFlag(StatusDataSentence.LsbBits.OUTPUT_R_FULL))
                {
                    setText += "Output Full ";
                    setColor = SystemStatusViewModel.Red;
                }
            }
            else
            {
                setText = OkMessage;
            }

            this.PortR = setColor;
            this.PortRStatus = setText;
        }

        /// <summary>
        /// Checks only ETHERNET_PORT_FULL: when it is set the result is Red with "Port Full ", and
        /// when it is clear the result is Green with OkMessage. The Ethernet port has no input
        /// error case.
        /// </summary>
        void SetPortEthStatus(StatusDataSentence.LsbBits bits)
        {
            Brush setColor = SystemStatusViewModel.Green;
            string setText = String.Empty;
            if (bits.HasFlag(StatusDataSentence.LsbBits.ETHERNET_PORT_FULL))
            {
                setText += "Port Full ";
                setColor = SystemStatusViewModel.Red;
            }
            else
            {
                setText = OkMessage;
            }

            // The text goes to EthernetStatus, which has no PortEthStatus counterpart.
            this.PortEth = setColor;
            this.EthernetStatus = setText;
        }
    }
}
