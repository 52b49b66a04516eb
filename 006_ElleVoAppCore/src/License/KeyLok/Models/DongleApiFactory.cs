/*
 * Builds a DongleApi by first trying the local library for the process's bitness and then the
 * network one, keeping the first whose IsPresent succeeds and returning null if neither does.
 */
using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    internal static class DongleApiFactory
    {
        public static DongleApi CreateReadOnly()
        {
            DongleApi result = null;
            if (Environment.Is64BitProcess)
            {
                var api = new DongleApi(new DongleLocal64());
                if (api.IsPresent())
                {
                    result = api;
                }
                else
                {
                    api = new DongleApi(new DongleNetwork64());
                    if (api.IsPresent())
                    {
                        // Only the network variant gets a 15-minute session timeout; a local
                        // dongle is returned without one.
                        api.SetSessionTimeout(15);
                        result = api;
                    }    
                }
            }
            else
            {
                var api = new DongleApi(new DongleLocal32());
                if (api.IsPresent())
                {
                    result = api;
                }
                else
                {
                    api = new DongleApi(new DongleNetwork32());
                    if (api.IsPresent())
                    {
                        api.SetSessionTimeout(15);
                        result = api;
                    }
                }
            }

            // Read authorization is sent once to whichever instance was chosen, before any caller
            // can read from it; a null result skips the call.
            result?.AuthorizeRead();

            return result;
        }
    }
}
