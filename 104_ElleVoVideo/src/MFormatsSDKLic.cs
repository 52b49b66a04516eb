/*
 * Registers a license text with a COM licensing proxy and then runs a data exchange with that
 * proxy. IntializeProtection creates the proxy once, keeps it in a static field shared by every
 * caller, and hands it the whole license text. On each call it then runs UpdatePersonalProtection,
 * which reads two integers from the proxy, derives two more with fixed arithmetic and writes all
 * four back.
 */
using MFORMATSLib;
using MLPROXYLib;
using System;

/// <summary>
/// License key initialization class.
/// </summary>
public class MFormatsSDKLic
{
  private static string strLicInfo = @"[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company, LLC.
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=MFormats Module
License.UpdateExpirationDate=January 9, 2020
License.Edition=io_prof Professional gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company, LLC.
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=MFReader Module
License.UpdateExpirationDate=January 9, 2020
License.Edition=io_prof Professional gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company, LLC.
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=MFRenderer Module
License.UpdateExpirationDate=January 9, 2020
License.Edition=io_prof Professional gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company, LLC.
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=MFWriter Module
License.UpdateExpirationDate=January 9, 2020
License.Edition=io_prof Professional gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company, LLC.
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=Delay internal module
License.UpdateExpirationDate=January 9, 2020
License.Edition=io_prof Professional gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company, LLC.
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=Medialooks DXGI Screen Capture
License.UpdateExpirationDate=January 9, 2020
License.Edition=Standard
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company, LLC.
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=MWebRTC module
License.UpdateExpirationDate=January 9, 2020
License.Edition=Standard gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

";
  /// <summary>
  /// Created on the first IntializeProtection call and kept for the rest of the process; nothing
  /// here releases it.
  /// </summary>
  private static CoMLProxyClass m_objMLProxy;

  /// <summary>
  /// Initializes a new instance of the <see cref="MFormatsSDKLic"/> class.
  /// </summary>
  public MFormatsSDKLic() { }

  /// <summary>
  /// Intializes protection.
  /// </summary>
  public static void IntializeProtection()
  {
    // The null check loads the license text only once; later calls go straight to the data
    // exchange.
    if (m_objMLProxy == null)
    {
      m_objMLProxy = new CoMLProxyClass();
      m_objMLProxy.PutString(strLicInfo);
    }
    // Runs on every call, including repeat calls, so each call exchanges fresh values with the
    // proxy.
    UpdatePersonalProtection();
  }

  // Please, do not remove this function.
  private static void UpdatePersonalProtection()
  {
    // Any exception from the proxy or the arithmetic is swallowed, so IntializeProtection still
    // returns normally. For example, a zero nData2 makes the modulo below throw
    // DivideByZeroException, which ends up here.
    try
    {
      int nData1 = 0; int nData2 = 0;

      m_objMLProxy.GetData(out nData1, out nData2);

      // The L suffixes widen each product to long, so a large nData1 or nData2 cannot overflow 32
      // bits before the modulo.
      long res1 = nData1 * 52514249L % 35722517L;
      long res2 = nData2 * 41187547L % 38476331L;
      // The cast keeps the low 32 bits of the sum, so a negative sum wraps: -1 becomes 4294967295,
      // which has 32 set bits and gives parity 0.
      uint tmp = SummBits((uint)(res1 + res2));
      // Both factors are widened to long before multiplying, and in C# the result of % takes the
      // sign of the dividend.
      long nData3 = (long)(nData1 - 29) * (long)(nData1 - 23) % nData2;
      // Next(32767) returns a value from 0 through 32766.
      int nRndNumber = new System.Random().Next(32767);
      // tmp is 0 or 1, so the random number is added when the parity is odd and subtracted when it
      // is even. For example, nData3 = 100, nRndNumber = 5 and tmp = 0 give 95.
      int nData4 = (int)nData3 + nRndNumber * (tmp > 0 ? 1 : -1);

      m_objMLProxy.SetData(nData1, nData2, (int)nData3, nData4);
    }
    catch (Exception) { }
  }

  // Please, do not remove this function.
  private static uint SummBits(uint _nValue)
  {
    // Counts the set bits by testing the lowest bit and shifting right until nothing is left, then
    // returns the count modulo 2. For example, 6 (binary 110) has two set bits and gives 0, 7
    // gives 1, and 0 gives 0.
    uint result = 0;
    while (_nValue > 0)
    {
      result = result + (_nValue & 1);
      _nValue = _nValue >> 1;
    }
    return result % 2;
  }

}
