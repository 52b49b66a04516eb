/*
 * Holds dongle identity, session counts and every product block for one dongle. Read fills
 * identity and sessions, and each Read* method loads one product block or single register on
 * demand.
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    internal class RegisterModel
    {
        private const RegisterMapVersion CurrentRegisterMapVersion = RegisterMapVersion.Version1;

        /// <summary>
        /// Each product starts with zeroed registers at its base address until its Read* method
        /// runs.
        /// </summary>
        public RegisterModel()
        {
            NavViewProduct = new NavViewProduct("NavView", KeyLokRegisterMap.NavView);
            RigNavProduct = new NavViewProduct("RigNav", KeyLokRegisterMap.RigNav);
            QcViewProduct = new NavViewProduct("QcView", KeyLokRegisterMap.QcView);
            InfinityViewProduct = new NavViewProduct("InfinityView", KeyLokRegisterMap.InfinityView);
            GnssViewProduct = new NavViewProduct("GnssView", KeyLokRegisterMap.GnssView);
            PemsProduct = new NavViewProduct("Pems", KeyLokRegisterMap.Pems);
        }
        
        /// <summary>
        /// Product blocks are deep-copied through NavViewProduct's copy constructor, so changes to
        /// a copy's registers leave the original alone.
        /// </summary>
        public RegisterModel(RegisterModel other)
        {
            DongleSerialNumber = other.DongleSerialNumber;
            NetworkSessionLimit = other.NetworkSessionLimit;
            GlobalUniqueId = other.GlobalUniqueId;

            MaxNetworkSessions = other.MaxNetworkSessions;
            ExpirationDate = other.ExpirationDate;
            HasExpirationDate = other.HasExpirationDate;
            MetrologyCalculatorOptions = other.MetrologyCalculatorOptions;

            NavViewProduct = new NavViewProduct(other.NavViewProduct);
            RigNavProduct = new NavViewProduct(other.RigNavProduct);
            QcViewProduct = new NavViewProduct(other.QcViewProduct);
            InfinityViewProduct = new NavViewProduct(other.InfinityViewProduct);
            GnssViewProduct = new NavViewProduct(other.GnssViewProduct);
            PemsProduct = new NavViewProduct(other.PemsProduct);
            Aurora = other.Aurora;
        }
        
        public ushort DongleSerialNumber { get; private set; }

        public int NetworkSessionLimit { get; private set; }

        public Guid GlobalUniqueId { get; private set; }

        /// <summary>
        /// A session limit of 1 marks a standalone dongle; 5, for example, marks a network dongle.
        /// </summary>
        public bool IsNetworkDongle => NetworkSessionLimit > 1;

        public int MaxNetworkSessions { get; private set; }
        public int ActiveNetworkSessions { get; private set; }

        public DateTime? ExpirationDate { get; set; }
        public bool HasExpirationDate { get; set; }

        public MetrologyCalculatorOptions MetrologyCalculatorOptions { get; set; }

        public NavViewProduct NavViewProduct { get; private set; }
        public NavViewProduct RigNavProduct { get; private set; }
        public NavViewProduct QcViewProduct { get; private set; }
        public NavViewProduct InfinityViewProduct { get; private set; }
        public NavViewProduct GnssViewProduct { get; private set; }
        public NavViewProduct PemsProduct { get; private set; }

        public AuroraProductOptions Aurora { get; set; }

        /// <summary>
        /// Loads only identity, expiration and session data. Product registers need separate Read*
        /// calls.
        /// </summary>
        public void Read(DongleApi dongleApi)
        {
            DongleSerialNumber = dongleApi.ReadSerialNo();
            GlobalUniqueId = dongleApi.ReadGlobalUniqueId();
            ExpirationDate = dongleApi.GetExpirationDate();
            HasExpirationDate = ExpirationDate.HasValue;

            NetworkSessionLimit = dongleApi.GetAbsMaxUsers();
            // The active count is returned, and the out value is stored as MaxNetworkSessions.
            ActiveNetworkSessions = dongleApi.GetCurrentNumberOfUsers(out var maxSessions);
            MaxNetworkSessions = maxSessions;
        }

        /// <summary>
        /// Reads the same version register that RegisterMapVersionFactory uses to choose an
        /// interpreter.
        /// </summary>
        public RegisterMapVersion ReadRegisterMapVersion(DongleApi dongleApi)
        {
            return (RegisterMapVersion)dongleApi.ReadRegister(KeyLokRegisterMap.Version);
        }

        public void ReadMetrologyCalculator(IDongleApi dongleApi)
        {
            MetrologyCalculatorOptions = (MetrologyCalculatorOptions)dongleApi.ReadRegister(KeyLokRegisterMap.MetrologyCalculatorOptions);
        }

        /// <summary>
        /// Each Read* method replaces that product's register array with one block read from the
        /// product's base address.
        /// </summary>
        public void ReadNavView(IDongleApi dongleApi)
        {
            NavViewProduct.ReadRegisters(dongleApi);
        }

        public void ReadRigNav(IDongleApi dongleApi)
        {
            RigNavProduct.ReadRegisters(dongleApi);
        }

        public void ReadQcView(IDongleApi dongleApi)
        {
            QcViewProduct.ReadRegisters(dongleApi);
        }

        public void ReadInfinityView(IDongleApi dongleApi)
        {
            InfinityViewProduct.ReadRegisters(dongleApi);
        }

        public void ReadGnssView(IDongleApi dongleApi)
        {
            GnssViewProduct.ReadRegisters(dongleApi);
        }

        public void ReadPems(IDongleApi dongleApi)
        {
            PemsProduct.ReadRegisters(dongleApi);
        }

        public void ReadAurora(DongleApi dongleApi)
        {
            // Aurora is a single register cast to its option flags, not a six-register block.
            Aurora = (AuroraProductOptions)dongleApi.ReadRegister(KeyLokRegisterMap.Aurora);
        }
    }
}
