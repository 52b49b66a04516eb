/*
 * Declares the operations a dongle back end offers: listing and selecting dongles, presence
 * checks, register and block reads, user and session counts, remote update from an authorize file,
 * lease and expiry queries, error reporting and LED control. It is IDisposable, and Terminate is
 * declared separately.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    internal interface IDongleApi : IDisposable
    {
        IList<DongleDescriptor> GetFortressDongles();
        void SelectTargetDongle(int idx);
        bool IsPresent();
        bool IsPresentAndValid();
        void Terminate();

        void AuthorizeRead();

        ushort ReadRegister(int reg);
        ushort[] ReadBlock(uint startAddress, uint length);

        ushort ReadSerialNo();

        ushort GetMaxUsers();

        ushort GetAbsMaxUsers();

        /// <summary>
        /// Returns the current user count, with the authorized maximum passed back through the out
        /// parameter.
        /// </summary>
        ushort GetCurrentNumberOfUsers(out ushort maxAuthorizedUserCount);

        void SetSessionTimeout(int numMinutes);

        int GetSessionTimeout();

        ushort DoRemoteUpdate(string authorizeFilePath);


        Guid ReadGlobalUniqueId();

        LeaseStatus GetLeaseStatus();

        DateTime? GetExpirationDate();

        void ShowLastError();

        string GetLastError();

        void LedOn();

        void LedOff();
    }
}
