// STAND-IN: this file stands in for the licence service, which is not part of this component. It
// always refuses: no licence is installed, so Validate always throws and nothing is licensed. No key,
// setting, date or class makes it pass, so technician and user logins stop at the licence check.
using System;
using TrackIt.Core.Credential;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.Licensing
{
    /// <summary>
    /// Error codes of the licence service, from 5000.
    /// </summary>
    public enum LicensingErrorCode
    {
        /// <summary>No licence is installed.</summary>
        NoLicenseInstalled = 5000
    }

    /// <summary>
    /// The items a licence can grant.
    /// </summary>
    public enum LicenseItemName
    {
        /// <summary>Change management.</summary>
        ChangeManagement
    }

    /// <summary>
    /// A refusal of the licence service.
    /// </summary>
    [Serializable]
    public class LicensingException : BaseException
    {
        /// <summary>Initializes a new instance with an error code and its arguments.</summary>
        public LicensingException(ErrorCode code, params object[] arguments)
            : base(code, arguments)
        {
        }
    }

    /// <summary>
    /// Creates the licence service.
    /// </summary>
    public static class LicensingFactory
    {
        /// <summary>Gets the licence service for a component's credentials.</summary>
        public static Licensing GetInstance(SecurityCredentials credentials)
        {
            return new Licensing();
        }
    }

    /// <summary>
    /// The licence service: it has no licence installed.
    /// </summary>
    public class Licensing : IDisposable
    {
        /// <summary>Gets the installed licence, which grants nothing.</summary>
        public License GetLicense()
        {
            return new License();
        }

        /// <summary>Does nothing.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The licence when none is installed: it never validates and grants nothing.
    /// </summary>
    public class License
    {
        /// <summary>Gets whether the licence is a demonstration licence: it is not.</summary>
        public bool IsDemo
        {
            get { return false; }
        }

        /// <summary>Always throws: no licence is installed.</summary>
        /// <exception cref="LicensingException">Always.</exception>
        public void Validate()
        {
            throw new LicensingException((ErrorCode) LicensingErrorCode.NoLicenseInstalled);
        }

        /// <summary>Tells that the licence has expired: there is none.</summary>
        public bool IsLicenseExpired()
        {
            return true;
        }

        /// <summary>Gets how many of an item the licence grants: none.</summary>
        public int GetLicenseItemQuantity(string itemName)
        {
            return 0;
        }

        /// <summary>Tells whether the licence grants an item: it grants none.</summary>
        public bool IsItemLicensed(LicenseItemName itemName)
        {
            return false;
        }
    }
}
