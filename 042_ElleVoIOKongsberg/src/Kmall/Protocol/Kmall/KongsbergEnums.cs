namespace ElleVo.IO.Kongsberg.Kmall.Protocol.Kmall {
    /// <summary>
    /// Each value packs '#' and three letters little-endian, first character in the lowest byte.
    /// Reading a datagram's 4 type bytes as a little-endian Int32 therefore matches these values
    /// directly.
    /// </summary>
    public enum DatagramType {
        IIP = '#' | ('I' << 8) | ('I' << 16) | ('P' << 24),
        IOP = '#' | ('I' << 8) | ('O' << 16) | ('P' << 24),
        IBE = '#' | ('I' << 8) | ('B' << 16) | ('E' << 24),
        IBR = '#' | ('I' << 8) | ('B' << 16) | ('R' << 24),
        IBS = '#' | ('I' << 8) | ('B' << 16) | ('S' << 24),
        MRZ = '#' | ('M' << 8) | ('R' << 16) | ('Z' << 24),
        MWC = '#' | ('M' << 8) | ('W' << 16) | ('C' << 24),
        SPO = '#' | ('S' << 8) | ('P' << 16) | ('O' << 24),
        SPE = '#' | ('S' << 8) | ('P' << 16) | ('E' << 24),
        SPD = '#' | ('S' << 8) | ('P' << 16) | ('D' << 24),
        SKM = '#' | ('S' << 8) | ('K' << 16) | ('M' << 24),
        SVP = '#' | ('S' << 8) | ('V' << 16) | ('P' << 24),
        SVT = '#' | ('S' << 8) | ('V' << 16) | ('T' << 24),
        SCL = '#' | ('S' << 8) | ('C' << 16) | ('L' << 24),
        SDE = '#' | ('S' << 8) | ('D' << 16) | ('E' << 24),
        SHI = '#' | ('S' << 8) | ('H' << 16) | ('I' << 24),
        CPO = '#' | ('C' << 8) | ('P' << 16) | ('O' << 24),
        CHE = '#' | ('C' << 8) | ('H' << 16) | ('E' << 24),
        FCF = '#' | ('F' << 8) | ('C' << 16) | ('F' << 24),
    }

    /// <summary>
    /// Declared as a ref struct, so it can never be boxed or stored on the heap; it only groups
    /// constants.
    /// </summary>
    public ref struct KmallConstants {
        // Constant definitions
        /// <summary>Maximum number of multi beams 				</summary>
        public const int MAX_NUM_BEAMS = 1024;
        /// <summary>Maximum number of extra detections 			</summary>
        public const int MAX_EXTRA_DET = 1024;
        /// <summary>Maximum number of extra detection classes 	</summary>
        public const int MAX_EXTRA_DET_CLASSES = 11;
        /// <summary>Maximum number of sidescan samples 			</summary>
        public const int MAX_SIDESCAN_SAMP = 60000;
        /// <summary>Maximum number of sidescan extra samples 		</summary>
        public const int MAX_SIDESCAN_EXTRA_SAMP = 15000;
        /// <summary>Maximum number of Tx pulses 					</summary>
        public const int MAX_NUM_TX_PULSES = 9;
        /// <summary>Maximum number of attitude samples 			</summary>
        public const int MAX_ATT_SAMPLES = 148;
        /// <summary>Maximum number of SVP points					</summary>
        public const int MAX_SVP_POINTS = 2000;
        /// <summary>Maximum number of SVT samples					</summary>
        public const int MAX_SVT_SAMPLES = 1;
        /// <summary>Maximum data UDP datagram size				</summary>
        public const int MAX_DGM_SIZE = 64000;
        /// <summary>Maximum number of MST dgms in ring buffer		</summary>
        public const int MAX_NUM_MST_DGMS = 256;
        /// <summary>Maximum number of MWC dgms in ring buffer		</summary>
        public const int MAX_NUM_MWC_DGMS = 256;
        /// <summary>Maximum number of MRZ dgms in ring buffer		</summary>
        public const int MAX_NUM_MRZ_DGMS = 32;
        /// <summary>Maximum number of FCF dgms in ring buffer		</summary>
        public const int MAX_NUM_FCF_DGMS = 1;
        /// <summary>Maximum SPO datagram data length				</summary>
        public const int MAX_SPO_DATALENGTH = 250;
        /// <summary>Maximum SPE datagram data length				</summary>
        public const int MAX_SPE_DATALENGTH = 250;
        /// <summary>Maximum SPD datagram data length				</summary>
        public const int MAX_SPD_DATALENGTH = 250;
        /// <summary>Maximum ATT datagram data length				</summary>
        public const int MAX_ATT_DATALENGTH = 250;
        /// <summary>Maximum SVT datagram data length				</summary>
        public const int MAX_SVT_DATALENGTH = 64;
        /// <summary>Maximum SCL datagram data length				</summary>
        public const int MAX_SCL_DATALENGTH = 64;
        /// <summary>Maximum SDE datagram data length				</summary>
        public const int MAX_SDE_DATALENGTH = 32;
        /// <summary>Maximum SHI datagram data length				</summary>
        public const int MAX_SHI_DATALENGTH = 32;
        /// <summary>Maximum CPO datagram data length				</summary>
        public const int MAX_CPO_DATALENGTH = 250;
        /// <summary>Maximum CHE datagram data length				</summary>
        public const int MAX_CHE_DATALENGTH = 64;
        /// <summary>Maximum filename length in a FCF				</summary>
        public const int MAX_F_FILENAME_LENGTH = 64;
        /// <summary>Maximum recorded file size in bytes			</summary>
        public const int MAX_F_FILE_SIZE = 63000;

        /// <summary>Unavailable posfixing counter					</summary>
        public const ushort UNAVAILABLE_POSFIX = 65535;
        /// <summary>Unavailable latitude							</summary>
        public const float UNAVAILABLE_LATITUDE = 200.0f;
        /// <summary>Unavailable longitude							</summary>
        public const float UNAVAILABLE_LONGITUDE = 200.0f;
        /// <summary>Unavailable speed over ground					</summary>
        public const float UNAVAILABLE_SPEED = -1.0f;
        /// <summary>Unavailable course over ground					</summary>
        public const float UNAVAILABLE_COURSE = -4.0f;
        /// <summary>Unavailable ellipsoid height in PUTM			</summary>
        public const float UNAVAILABLE_ELLIPSOIDHEIGHT = -999.0f;
    }

    /// <summary>
    /// These values are consecutive integers, not bit flags, so compare them for equality rather
    /// than masking. Performace is the spelling callers must use.
    /// </summary>
    public enum SensorStatus {
        Active      = (0x0),
        Reserved1   = (0x1),
        Performace  = (0x02),
        Reserved2   = (0x03),
        Valid       = (0x04),
        Reserved3   = (0x05),
        Reserved4   = (0x06),
    };
}
