/*
 * Wraps a native hardware-key library, loaded as DDS32 or DDS64 to match the process bitness, to
 * read and activate a licensed product held on a dongle. InitialiseDds must run first to create
 * the native object kept in ddsObj. GetProduct then fetches a product pointer and copies it into
 * the Product and ElleVo layouts. It asks the library whether the key is time-limited and active,
 * and may prompt the user to activate it or report that it has expired. The showMessageBox flag
 * carries over between calls so that refusals and expiry are not announced every time, and Dispose
 * or the finalizer releases the native object.
 */
namespace ElleVo.AppCore.License.DesKey.Models
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using ElleVo.Framework;

    /// <summary>
    /// Every native call picks Dds64 or Dds32 with the same Environment.Is64BitProcess test used at
    /// creation, so a handle is always passed back to the library that made it. Instances must be
    /// disposed, or finalized, to release that handle.
    /// </summary>
    internal class DdsImpl : IDisposable
    {
        #region -   Constants and Enumerations  -

        /// <summary>
        /// Define possible ProductMap Types.
        /// </summary>
        public enum eProductMapType
        {
            /// <summary>
            /// Values are passed unchanged to CallGetProduct and read back from offset 0 of the
            /// native record, so they must match the library's numbering; GetProduct only ever
            /// requests e4MelbeVel.
            /// </summary>
            eUnknownType = -1,
            e4MelbeVel = 2,
        }

        /// <summary>
        /// Define 4MelbeVel Product types.
        /// </summary>
        public enum e4MelbeVelProductType
        {
            /// <summary>
            /// Read from offset 4 of the native record; two Product values compare equal only when
            /// this field and eType both match.
            /// </summary>
            Unknown4MelbeVelProduct = 0,
            Master4MelbeVel,
            Remote4MelbeVel,
        }

        /// <summary>
        /// Define possible Key Types.
        /// </summary>
        public enum eKeyType : System.Byte
        {
            /// <summary>
            /// Byte-backed and read from offset 8; GetProduct turns ePrimary, eEmergency and eHire
            /// into the wording of its prompts, and any other value keeps the text "unknown
            /// dongle".
            /// </summary>
            eUnknownKey = 0,
            ePrimary,
            eEmergency,
            eHire,
        }

        #endregion -  Constants and Enumerations  -


        #region -   Inner Type(s)  -

        /// <summary>
        /// Sized to 32 bytes so Marshal.PtrToStructure copies that many bytes from the native
        /// product pointer; only the first 20, mapped by ElleVo, are read here.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 32)]
        public struct Product
        {
            [FieldOffset(0)]
            public ElleVo ElleVoProduct;

            /// <summary>
            /// Tests for the equality of two products.
            /// </summary>
            /// <param name="left">Product this.</param>
            /// <param name="right">Product other.</param>
            /// <returns></returns>
            public static bool operator ==(Product left, Product right)
            {
                // Only the map type and product type take part, so two keys of different key types
                // or expiry for the same product compare equal.
                DdsImpl.ElleVo tmpProd = left.ElleVoProduct;
                DdsImpl.ElleVo rhs = right.ElleVoProduct;

                return (tmpProd.eType == rhs.eType) && (tmpProd.e4MelbeVelType == rhs.e4MelbeVelType);
            }

            /// <summary>
            /// Tests for the inequality of two products.
            /// </summary>
            /// <param name="left">Product this.</param>
            /// <param name="right">Product other.</param>
            /// <returns></returns>
            public static bool operator !=(Product left, Product right)
            {
                return !(left == right);
            }

            /// <summary>
            /// A default hash function.   
            /// </summary>
            /// <returns></returns>
            public override int GetHashCode()
            {
                // XOR of the same two fields that == compares, which keeps equal products on equal
                // hash codes.
                return this.ElleVoProduct.e4MelbeVelType.GetHashCode()
                       ^ this.ElleVoProduct.eType.GetHashCode();
            }

            /// <summary>
            /// Determines if an Object (this) is equal to a Product.
            /// </summary>
            /// <param name="obj">Product other.</param>
            /// <returns></returns>
            public override bool Equals(object obj)
            {
                bool result = false;

                // Any object that is not a Product, including null, falls through and yields
                // false.
                if (obj is Product)
                {
                    result = (this == (Product)obj);
                }

                return result;
            }
        }

        /// <summary>
        /// Native methods to access the functions in the DDS32 library.
        /// </summary>
        private static class Dds32
        {
            /// <summary>
            /// Each entry point takes the handle from CreateDDSClass as its first argument, and
            /// product pointers from CallGetProduct must be handed back through CallReleaseProduct.
            /// </summary>
            [DllImport(@"DDS32", CharSet = CharSet.Ansi)]
            public static extern IntPtr CreateDDSClass();
            [DllImport(@"DDS32", CharSet = CharSet.Ansi)]
            public static extern void DisposeDDSClass(IntPtr pObject);
            [DllImport(@"DDS32", CharSet = CharSet.Ansi)]
            public static extern IntPtr CallGetProduct(IntPtr pObject, eProductMapType pt, bool bUpdate);
            [DllImport(@"DDS32", CharSet = CharSet.Ansi)]
            public static extern void CallReleaseProduct(IntPtr pObject, IntPtr product);
            /// <summary>
            /// Fills three one-byte flags that GetProduct reads as must-activate, active and
            /// enabled, in that order.
            /// </summary>
            [DllImport(@"DDS32", CharSet = CharSet.Ansi)]
            public static extern bool CallIsProductTimeActivated(IntPtr pObject, IntPtr product,
                                                          [MarshalAs(UnmanagedType.I1)] out bool bTimeActivated,
                                                          [MarshalAs(UnmanagedType.I1)] out bool bActive,
                                                          [MarshalAs(UnmanagedType.I1)] out bool bEnabled);
            [DllImport(@"DDS32", CharSet = CharSet.Ansi)]
            public static extern bool CallActivateProduct(IntPtr pObject, IntPtr product);
            [DllImport(@"DDS32", CharSet = CharSet.Ansi)]
            public static extern bool CallHasProductExpired(IntPtr pObject, IntPtr product);
        }

        /// <summary>
        /// Native methods to access the functions in the DDS64 library.
        /// </summary>
        private static class Dds64
        {
            /// <summary>
            /// Mirror of Dds32 bound to the 64-bit library; the signatures must stay identical so
            /// the two branches in each caller remain interchangeable.
            /// </summary>
            [DllImport(@"DDS64", CharSet = CharSet.Ansi)]
            public static extern IntPtr CreateDDSClass();
            [DllImport(@"DDS64", CharSet = CharSet.Ansi)]
            public static extern void DisposeDDSClass(IntPtr pObject);
            [DllImport(@"DDS64", CharSet = CharSet.Ansi)]
            public static extern IntPtr CallGetProduct(IntPtr pObject, eProductMapType pt, bool bUpdate);
            [DllImport(@"DDS64", CharSet = CharSet.Ansi)]
            public static extern void CallReleaseProduct(IntPtr pObject, IntPtr product);
            [DllImport(@"DDS64", CharSet = CharSet.Ansi)]
            public static extern bool CallIsProductTimeActivated(IntPtr pObject, IntPtr product,
                                                          [MarshalAs(UnmanagedType.I1)] out bool bTimeActivated,
                                                          [MarshalAs(UnmanagedType.I1)] out bool bActive,
                                                          [MarshalAs(UnmanagedType.I1)] out bool bEnabled);
            [DllImport(@"DDS64", CharSet = CharSet.Ansi)]
            public static extern bool CallActivateProduct(IntPtr pObject, IntPtr product);
            [DllImport(@"DDS64", CharSet = CharSet.Ansi)]
            public static extern bool CallHasProductExpired(IntPtr pObject, IntPtr product);
        }

        /// <summary>
        /// Explicit offsets mirror the native record: four-byte fields at 0, 4, 12 and 16, and the
        /// one-byte key type at 8 followed by padding.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 20)]
        public struct ElleVo
        {
            [FieldOffset(0)]   public eProductMapType eType;
            [FieldOffset(4)]   public e4MelbeVelProductType e4MelbeVelType;
            [FieldOffset(8)]   public eKeyType ElleVoKeyType;
            /// <summary>
            /// GetProduct keeps only the low 16 bits of this value and treats them as a count of
            /// ten-minute quanta.
            /// </summary>
            [FieldOffset(12)]  public System.UInt32 ExpiryCountDown;
            [FieldOffset(16)]  public System.Int32 ExpiryInfo;
        }

        #endregion -  Inner Type(s)  -
        /// <summary>
        /// Persists across GetProduct calls: cleared when the user declines activation or after the
        /// expiry message in the activation-retry path, and set again when a retry succeeds or a
        /// key is found unexpired.
        /// </summary>
        private bool showMessageBox = true;

        /// <summary>
        /// Native object from CreateDDSClass; IntPtr.Zero means not created or already released,
        /// and GetProduct then returns false without calling the library.
        /// </summary>
        private IntPtr ddsObj;

        public void InitialiseDds()
        {
            // Reset first so a failed creation leaves the handle at zero rather than an earlier
            // value.
            ddsObj = IntPtr.Zero;
            // A missing library or entry point surfaces here as an exception that is only traced,
            // leaving ddsObj at zero.
            try
            {
                if (Environment.Is64BitProcess)
                    ddsObj = Dds64.CreateDDSClass();
                else
                    ddsObj = Dds32.CreateDDSClass();

            }
            catch (Exception e)
            {
                Trace.WriteLine("InitialiseDDS Failed to create DDS obj.  Info: " + e.Message);
            }
        }

        /// <summary>
        /// Get Product details from dongle.
        /// </summary>
        /// <param name="product">Out is a product struct which will have null product info if the method fails.</param>
        /// <returns>False on failure to read dongle, true in success.</returns>
        public bool GetProduct(out Product product)
        {
            // This default product is what the caller receives when the handle is zero, the native
            // call returns no pointer or an exception is caught before the copy.
            product = new Product();


            bool bSuccess = false;

            if (this.ddsObj != IntPtr.Zero)
            {
                // Get product from hardware key. To be overwritten later if success.
                IntPtr pointer = IntPtr.Zero;
                try
                {
                    eProductMapType prodMap = eProductMapType.e4MelbeVel;
                    // The returned pointer must go back through CallReleaseProduct; the finally
                    // block does this for every non-zero pointer, even when an exception is
                    // thrown.
                    pointer = Environment.Is64BitProcess ? Dds64.CallGetProduct(this.ddsObj, prodMap, true) : Dds32.CallGetProduct(this.ddsObj, prodMap, true);

                    if (pointer != IntPtr.Zero)
                    {
                        // Copies the record into managed memory, so reads of product do not depend
                        // on the pointer once it is released.
                        product = (Product)Marshal.PtrToStructure(pointer, typeof(Product));

                        bool bMustActivate = false;
                        bool bActive;
                        // The enabled flag lands directly in bSuccess; it remains the result only
                        // in the not-active branch when the user declines or prompts are off,
                        // because every other path overwrites it.
                        if (Environment.Is64BitProcess)
                            Dds64.CallIsProductTimeActivated(this.ddsObj, pointer, out bMustActivate, out bActive, out bSuccess);
                        else 
                            Dds32.CallIsProductTimeActivated(this.ddsObj, pointer, out bMustActivate, out bActive, out bSuccess);

                        // Keys that are not time-limited skip all prompts and succeed outright.
                        if (bMustActivate)
                        {
                            string strKey = "unknown dongle";
                            string strDuration = "unknown duration";
                            string strTitle = "warning";
                            if (product.ElleVoProduct.ElleVoKeyType == eKeyType.ePrimary)
                            {
                                // This wording feeds both the activation prompt and the
                                // information message shown after a successful retry.
                                strKey = "Time Limited Primary";
                            }
                            else if (product.ElleVoProduct.ElleVoKeyType == eKeyType.eHire)
                            {
                                strKey = "Hire";
                            }
                            else if (product.ElleVoProduct.ElleVoKeyType == eKeyType.eEmergency)
                            {
                                strKey = "Emergency";
                            }

                            // Three cases follow: not yet active asks the user to activate; active
                            // but not enabled retries activation and reports expiry if it fails;
                            // active and enabled checks for expiry.
                            if (!bActive)
                            {
                                if (this.showMessageBox)
                                {
                                    // The low 16 bits hold the ten-minute count; for example, 151
                                    // quanta is shown as "1 day 1 hr 10 mins".
                                    int iExpiryCountDown = ((int)product.ElleVoProduct.ExpiryCountDown) & 0xFFFF;
                                    strDuration = this.DetermineSecurityKeyTimeRemaining(iExpiryCountDown);
                                    strTitle = "Security Warning";
                                    // Answering Yes activates the key and reports success;
                                    // answering No suppresses later prompts and leaves bSuccess as
                                    // the enabled flag read earlier.
                                    if (global::ElleVo.Framework.MessageBox.Show(string.Format("The ViewPoint security key fitted to this PC is for {0} use only.\nOnce activated, it will operate for a period of {1} before expiring.\n\nDo you want to activate this key?\n\nNote: If you choose not to activate the key the product will run in Demo mode.", strKey, strDuration), strTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                    {
                                        bActive = Environment.Is64BitProcess ? Dds64.CallActivateProduct(this.ddsObj, pointer) : Dds32.CallActivateProduct(this.ddsObj, pointer);
                                        bSuccess = true;
                                    }
                                    else
                                    {
                                        this.showMessageBox = false;
                                    }
                                }
                            }
                            else if (bActive && !bSuccess)
                            {
                                // The activation result becomes the return value, so a failed
                                // retry means the key is treated as expired.
                                bSuccess = Environment.Is64BitProcess ? Dds64.CallActivateProduct(this.ddsObj, pointer) : Dds32.CallActivateProduct(this.ddsObj, pointer);
                                if (!bSuccess)
                                {
                                    if (this.showMessageBox)
                                    {
                                        strTitle = "Security Warning";
                                        global::ElleVo.Framework.MessageBox.Show("The ViewPoint security key fitted to this PC has expired." + "\n\n" + "Please contact support@ixmebex.example to update this dongle.", strTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                                        this.showMessageBox = false;
                                    }
                                }
                                else
                                {
                                    // Shown only after a successful retry, telling the user how
                                    // long remains before demo mode.
                                    int iExpiryCountDown = ((int)product.ElleVoProduct.ExpiryCountDown) & 0xFFFF;
                                    strDuration = DetermineSecurityKeyTimeRemaining(iExpiryCountDown);
                                    strTitle = "Security Information";
                                    global::ElleVo.Framework.MessageBox.Show("The ViewPoint security key fitted to this PC is for " + strKey + " use only." + "\n\nIt will operate for a period of " + strDuration + " before expiring." + "\nAfter which time the product will run in Demo mode.", strTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                                    // Re-arms messages so a later failure on this instance is
                                    // still reported.
                                    this.showMessageBox = true;
                                }
                            }
                            else
                            {
                                // check for expiry
                                if (!(Environment.Is64BitProcess ? Dds64.CallHasProductExpired(this.ddsObj, pointer) : Dds32.CallHasProductExpired(this.ddsObj, pointer)))
                                {
                                    // The key is still valid, so the call succeeds and prompts are
                                    // re-armed.
                                    int iExpiryCountDown = ((int)product.ElleVoProduct.ExpiryCountDown) & 0xFFFF;
                                    strDuration = this.DetermineSecurityKeyTimeRemaining(iExpiryCountDown);
                                    bSuccess = true;
                                    this.showMessageBox = true;
                                }
                                else
                                {
                                    // An expired key fails every call; showMessageBox is not
                                    // cleared here, so the expiry message appears on each call
                                    // while the flag is set.
                                    bSuccess = false;
                                    if (this.showMessageBox)
                                    {
                                        strTitle = "Security Warning";
                                        global::ElleVo.Framework.MessageBox.Show("The ViewPoint security key fitted to this PC has expired." + "\n\n" + "Please contact support@ixmebex.example to update this dongle.", strTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                }
                            }
                        }
                        else
                        {
                            bSuccess = true;
                        }
                    }
                }
                catch (Exception)
                {
                    // couldn't get product from dongle
                }
                finally
                {
                    if (pointer != IntPtr.Zero)
                    {
                        if (Environment.Is64BitProcess)
                            Dds64.CallReleaseProduct(this.ddsObj, pointer);
                        else
                            Dds32.CallReleaseProduct(this.ddsObj, pointer);
                    }
                }
            }
            // The result starts false, so a zero handle, a null product pointer or an exception
            // raised before any assignment yields false.
            return bSuccess;
        }

        /// <summary>
        /// Turns a count of ten-minute quanta into text such as "2 days 3 hrs 20 mins", leaving out
        /// zero parts; a count of zero gives "unknown".
        /// </summary>
        private string DetermineSecurityKeyTimeRemaining(int expiryCountDown)
        {
            string strDuration = "unknown";

            // calculate days hours and minutes
            const int kTIME_QUANTUM = 10;     // 10 minutes for limited keys
            const int kMINS_IN_HOUR = 60;     // 60 minutes in an hour
            const int kHOURS_IN_DAY = 24;     // 24 hours in a day
            // With ten-minute quanta this is 144 per day, and 6 per hour on the next line.
            const int kDAY_QUANTUM = (kHOURS_IN_DAY * kMINS_IN_HOUR) / kTIME_QUANTUM;
            const int kHOUR_QUANTUM = (kMINS_IN_HOUR / kTIME_QUANTUM);
            // Tracing 151: days = 151 / 144 = 1, hours = (151 - 144) / 6 = 1, minutes = (7 - 6) *
            // 10 = 10.
            int iQuanta = expiryCountDown;
            int iDays = (iQuanta) / kDAY_QUANTUM;
            int iHours = (iQuanta - (iDays * kDAY_QUANTUM)) / kHOUR_QUANTUM;
            int iMins = (iQuanta - (iDays * kDAY_QUANTUM) - (iHours * kHOUR_QUANTUM)) * kTIME_QUANTUM;
            if ((iDays > 0) || (iHours > 0) || (iMins > 0))
            {
                string strDays = "";
                string space1 = "";
                string strHours = "";
                string space2 = "";
                string strMins = "";
                string appendagePlural = "";

                // Each part is pluralised on its own value, and each branch resets the shared
                // appendagePlural before use.
                if (iDays > 0)
                {
                    if (iDays > 1)
                        appendagePlural = "s";
                    else
                        appendagePlural = "";
                    strDays = string.Format("{0} day{1}", iDays, appendagePlural);
                }
                if (iHours > 0)
                {
                    if (iHours > 1)
                        appendagePlural = "s";
                    else
                        appendagePlural = "";
                    // Separators are added only between a part and the non-zero part directly
                    // before it.
                    if (iDays > 0)
                        space1 = " ";
                    strHours = string.Format("{0} hr{1}", iHours, appendagePlural);
                }
                if (iMins > 0)
                {
                    if (iMins > 1)
                        appendagePlural = "s";
                    else
                        appendagePlural = "";
                    if (iHours > 0)
                        space2 = " ";
                    strMins = string.Format("{0} min{1}", iMins, appendagePlural);
                }

                strDuration = strDays + space1 + strHours + space2 + strMins;
            }

            return strDuration;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the native object when Dispose was never called.
        /// </summary>
        ~DdsImpl()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Suppressing the finalizer skips a second release pass; the zeroed handle would make
            // that pass a no-op anyway.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted: the native handle is released on both paths and
        /// then zeroed, so repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.ddsObj != IntPtr.Zero)
            {
                if (Environment.Is64BitProcess)
                    Dds64.DisposeDDSClass(this.ddsObj);
                else 
                    Dds32.DisposeDDSClass(this.ddsObj);
                this.ddsObj = IntPtr.Zero;
            }
        }

        #endregion //IDisposable Members

    }

}
