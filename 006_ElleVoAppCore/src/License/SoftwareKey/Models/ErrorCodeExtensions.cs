/*
 * Turns an integer return code from the licensing server into a fixed, readable explanation
 * through one extension method on int. Codes 5000 through 5034 each have their own message text.
 * Any other value, including zero and negatives, produces a generic message that embeds the
 * number. The method keeps no state and calls nothing except string formatting, so its result
 * depends only on the argument and calls can come in any order.
 */
namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    /// <summary>
    /// Extension-style helper to translate a SOLO Server <c>ReturnCode</c> into a human readable message.
    /// </summary>
    public static class ErrorCodeExtensions
    {
        /// <summary>
        /// Because this extends int, callers can write returnCode.ToDisplayString() on a code read
        /// from a server response. There is no validation or range check: every int reaches the
        /// switch, and every path returns a non-null string literal or a formatted string. Callers
        /// can therefore display the result directly without checking for null.
        /// </summary>
        public static string ToDisplayString(this int errorCode)
        {
            // The cases cover exactly the contiguous block 5000–5034 with no gaps. A code added on
            // the server side but not added here is not an error; it falls through to the default
            // branch and is reported as unknown, so the mapping stays usable when new codes
            // appear.
            switch (errorCode)
            {
                // Codes 5000–5004 all concern the encrypted and signed request envelope. Four of
                // them, 5001 through 5004, repeat the same explanatory preamble word for word and
                // differ only in the last sentence, which names the failing step. Any change to
                // that shared wording has to be made in each of those four strings to keep them
                // consistent.
                case 5000: return "Invalid Encryption Key ID: For security purposes, these Web services use public-private key encryption and digital signatures. In order to determine the keys used server side for decryption/encryption and signature verification/creation, each request is required to include an EncryptionKeyID XML element containing the author's unique EncryptionKeyID. This Return Code is generated when this element is either missing or the EncryptionKeyID itself is not valid.";
                case 5001: return "Encryption required: For security purposes, these Web services require that all XML content aside from the EncryptionKeyID be encrypted and include a digital signature of the encrypted portion by the keys corresponding to the EncryptionKeyID. This Return Code is generated when this portion of the XML is not properly encrypted.";
                case 5002: return "Signature required: For security purposes, these Web services require that all XML content aside from the EncryptionKeyID be encrypted and include a digital signature of the encrypted portion by the keys corresponding to the EncryptionKeyID. This Return Code is generated when the digital signature has been erroneously omitted.";
                case 5003: return "Decryption failure: For security purposes, these Web services require that all XML content aside from the EncryptionKeyID be encrypted and include a digital signature of the encrypted portion by the keys corresponding to the EncryptionKeyID. This Return Code is generated when the encrypted portion of the XML cannot be successfully decrypted.";
                case 5004: return "Verification of digital signature failed: For security purposes, these Web services require that all XML content aside from the EncryptionKeyID be encrypted and include a digital signature of the encrypted portion by the keys corresponding to the EncryptionKeyID. This Return Code is generated when digital signature cannot be verified.";
                // Codes 5005–5014 come from checks on the activation request itself. They cover
                // missing required inputs, throttling after repeated failures, the computer
                // identifier, credentials, registration, product and option matching, minimum
                // version, and the activation count limit.
                case 5005: return "Invalid parameters: Each Web method has optional and required input content. This Return Code is generated when one or more required input elements are missing.";
                // This text also tells an operator how to clear the temporary block on the
                // server's license page. The remedy is aimed at whoever administers the license,
                // not at the person activating.
                case 5006: return "Security Check Failure: This Return Code is generated when too many failed activation attempts are made in a short period of time, suggesting the possibility of a 'brute force attack' to acquire a successful activation. On the License Details page, click the 'Reset Activation Check' button to clear the temporary block.";
                case 5007: return "Invalid Computer ID: This Return Code is generated when the UserCode2 (ComputerID) value in the request XML is either an invalid numeric value or 0 (zero).";
                case 5008: return "Invalid Activation Data: The License ID and/or Password could not be validated by SOLO Server. Make sure the user has a valid License ID and Password and is keying them correctly when attempting activation.";
                case 5009: return "Unregistered customer: If the RequireRegistration XML element is included and specified as True for an activation request, the system will verify that the customer is registered and reject the activation if the customer is indeed not registered. This Return Code is generated when this condition occurs.";
                case 5010: return "Invalid Product ID: If the ProductID XML element is included and populated for an activation request, the system will verify that this value matches the ProductID associated with the License ID. This Return Code is generated when this check fails.";
                case 5011: return "Invalid Product Option ID: If the ProdOption XML element is included and populated for an activation request, the system will verify that this value matches the ProdOption associated with the License ID. This Return Code is generated when this check fails.";
                case 5012: return "Invalid Product Version: The version of the application is less than the Minimum Activation Version specified on the Product Option.";
                case 5013: return "No Remaining Activations: The user has consumed the maximum number of activations allocated to the License ID.";
                case 5014: return "Invalid Product Option ID Type: An invalid Product Option Type has been specified for the associated License ID. You must select one of the PLUS Option Types to be able to use the license for activation.";
                // Codes 5015–5019 describe the state of an existing installation or license. They
                // cover an invalid or deactivated installation, a license status other than OK,
                // exhausted deactivations, and an expiration date that has passed.
                case 5015: return "Invalid Installation ID: This return Code is generated when the InstallationID in the request XML is invalid.";
                case 5016: return "Deactivated Installation: The Installation ID has been deactivated within SOLO Server. A SOLO Server user must re-enable the Installation ID or issue a new License ID / Password to be able to continue.";
                case 5017: return "Invalid License Status: The License ID status, as displayed on the License Details page within SOLO Server, is something other than 'OK'.";
                case 5018: return "No remaining de-activations: This Return Code is generated by a failed deactivation request due to the absence of any remaining de-activations for the License ID.";
                case 5019: return "License ID has expired: This Return Code is generated when the specified expiration date of the License ID is now in the past.";
                // Codes 5020–5026 are mostly server-side and environment conditions. They include
                // internal authentication, an IP allow-list, clock drift, SDK access, malformed
                // XML, and pre-activation plug-in failures. Only 5022, the system clock, is
                // described as something the end user can correct.
                case 5020: return "Internal authentication failed: This Return Code is generated when authentication has failed for an internal call to a Web method.";
                case 5021: return "Invalid IP address detected: The IP address of the activating machine is not among the Allowed Activation IPs as displayed on the License Details page in SOLO Server. This Return Code is only applicable if the Product Option associated with the License ID has been configured to restrict activation to one or more client IP addresses.";
                case 5022: return "Invalid System Time: The date/time as displayed by the system clock is not within the threshold specified by SOLO Server. The user must correct the system clock to be able to continue.";
                case 5023: return "Protection PLUS 5 SDK Access Not Enabled: This Return Code is generated when a call to a web method which requires access to SoftwareKey's Protection PLUS 5 SDK fails because either the author does not have a Protection PLUS 5 SDK license or the license has yet to be enabled by SoftwareKey.";
                case 5024: return "Invalid XML document: The XML document is not properly formatted and cannot be loaded.";
                case 5025: return "Plug-in failed: When a pre-activation plug-in is configured on a Product Option, this Return Code is generated during activation when there is an error loading or executing the plug-in not handled by the plug-in itself.";
                case 5026: return "Plug-in processing failed: When a pre-activation plug-in is configured on a Product Option, this Return Code is generated during activation when the plug-in processing indicates that the activation should be rejected.";
                // Codes 5027, 5028, 5032 and 5034 concern network floating sessions. Per its text,
                // 5028 keeps recurring until another session is closed or expires, so retrying
                // immediately can be expected to give the same message.
                case 5027: return "Invalid Network Session: The Network Session has been closed or has expired.";
                case 5028: return "No Network Seats Remaining: No more network seats are currently free. This error will continue to be returned for the License ID until another network session is closed or expires.";
                case 5029: return "Invalid Trigger Code Data: This Return Code is generated when the trigger code data is not valid.";
                case 5030: return "Protection PLUS 5 evaluation expired: This Return Code is generated when the Protection PLUS 5's license has expired.";
                case 5031: return "SOLO Server evaluation expired: This Return Code is generated when the SOLO Server's license has expired.";
                // The texts for 5032 and 5033 say they apply only to certain hosted server
                // deployments, and 5034 names a narrower deployment set, so these codes are not
                // expected from every server setup.
                case 5032: return "Network Floating Access Not Enabled: Access to the network floating licensing features in SOLO Server are not enabled. Applies only to SOLO Server Shared and Dedicated URL.";
                case 5033: return "Account Closed: The account for the software author has been closed. Applies only to SOLO Server Shared and Dedicated URL.";
                case 5034: return "Network Floating Access Invalid Domain: Access to the network floating licensing features in SOLO Server are not allowed through the current domain. Applies only to SOLO Server Shared / Custom URL.";
                default:
                    // The fallback formats the raw number into the message. For example, 4999 and
                    // 5035 sit just outside the mapped block and yield "Unknown error code 4999"
                    // and "Unknown error code 5035". The caller can still see which code arrived
                    // even when it has no dedicated text.
                    return string.Format("Unknown error code {0}", errorCode);
            }
        }
    }
}
