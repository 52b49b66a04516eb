/*
 * Declares SharedFile, which describes a file by Id, name and signature, and SharedFileSync, whose
 * DoSync takes a local shared-file service and a file service client and returns false.
 */
using ElleVo.NetworkServices.DataService;
using System;

namespace ElleVo.NetworkService.Models
{
    // The shared file provides info about a file
    public class SharedFile
    {
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public string FileSignature { get; set; }
    }

    public static class SharedFileSync
    {
        public static bool DoSync(ILocalSharedFileService localService, IFileService assetServiceClient)
        {
            return false;
        }
    }

}
