/*
 * Parses the reply to an add-transponder command, taking the transponder's Address and DPIndex
 * from fixed field positions.
 */
namespace ElleVo.Acoustics.IO.RangerControl
{
    using System;

    using ElleVo.Common;

    public class AddTransponderResponse : RangerResponse
    {
        public AddTransponderResponse(string response, TimeSpan systemTime)
            : base(response, systemTime)
        {
            string[] values = response.Split(new char[] { ',', '\r' });
            // At least 11 fields are needed. Address is read from index 3 and DPIndex from index
            // 10, each only when its key matches.
            if (values.Length > 10)
            {
                string[] keyValue = values[3].Split(new char[] { '=' });
                if (keyValue[0].Length > 1 && keyValue[0] == "Address")
                {
                    this.Address = keyValue[1];
                }

                keyValue = values[10].Split(new char[] { '=' });
                if (keyValue[0].Length > 1 && keyValue[0] == "DPIndex")
                {
                    this.DPIndex = keyValue[1];
                    // Ok is set only when DPIndex was found and Address holds a non-empty value.
                    if (this.Address.Length > 0)
                    {
                        this.ResponeState = ResponeState.Ok;
                    }
                }
            }
        }

        public string DPIndex { get; protected set; }
        public string Address { get; protected set; }
    }    
}
