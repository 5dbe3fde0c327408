/*
 * Declares the managed contracts of the licensing and account library, and the delegate types used
 * at the native boundary. The raw-pointer delegates are the shapes that native callback tables
 * call. The string and byte-array delegates are the handlers an application registers with
 * EventRouting.
 */
using System.Collections.Generic;

namespace lilNET
{
  /// <summary>
  /// License kinds as reported by ILicense.LicenseType.
  /// </summary>
  public enum LicenseTypeAlpha
  {
    Unlicensed,
    Trial,
    Full,
    PayMonth,
    PayYear
  }

  public enum BillingModeEnum
  {
    Manual,
    Automatic
  }

  /// <summary>
  /// Settings an application supplies with the license logic and the account.
  /// </summary>
  public interface ISettingsBase { }

  public interface ILicenseLogicSettings : ISettingsBase { }

  public interface IAccountSettings : ISettingsBase { }

  /// <summary>
  /// Storage the native library keeps its values in.
  /// </summary>
  public interface IValueStorageCallbacks
  {
    /// <summary>
    /// Called by native code to keep a value under a key.
    /// </summary>
    void StoreValue( string key, string val );
    /// <summary>
    /// Returns the value stored under the key.
    /// </summary>
    string LoadValue( string key );
  }

  public interface ILicenseLogicCallbacks : IValueStorageCallbacks
  {
    /// <summary>
    /// Receives the license before and after each change.
    /// </summary>
    void LicenseChanged( ILicense oldLicense, ILicense newLicense );
  }

  public interface IAccountCallbacks : IValueStorageCallbacks
  {
    void AccountChanged( );
  }

  public interface ILicense
  {
    /// <summary>
    /// Kind of the current license.
    /// </summary>
    LicenseTypeAlpha LicenseType { get; }
    bool Expired { get; }
    /// <summary>
    /// Seconds since 1970-01-01.
    /// </summary>
    long ExpirationDate { get; }
    /// <summary>
    /// Seconds since 1970-01-01.
    /// </summary>
    long CreationDate { get; }
    string SchemaId { get; }
    string WalletKey { get; }
    string ContainerId { get; }
    BillingModeEnum BillingMode { get; }
  }

  public interface ILicenseLogic
  {
    /// <summary>
    /// Returns the license currently in effect.
    /// </summary>
    ILicense GetCurrentLicense( );
    void UpdateCurrentLicense( );
    List<string> GetAvailableTrials( );
    /// <summary>
    /// Takes one of the names returned by GetAvailableTrials.
    /// </summary>
    void AcceptTrial( string trial );
    void SwitchToTrial( );
    /// <summary>
    /// Activates with a wallet key, container id, correlation id and customer data.
    /// </summary>
    void InsertActivationCode( string walletKey, string containerId, string correlationId, CustomerData customerData );
  }

  public interface ICrossProductLicensing
  {
    /// <summary>
    /// Same contract as CrossProductLicensing.GetActiveLicenses.
    /// </summary>
    IJsonValue GetActiveLicenses( );
    void InstallAndActivate( string walletKey, string correlationId, string containerId, string requestId );
  }

  public interface IJsonValue { }

  public interface IRoutingParameters { }

  /// <summary>
  /// Marker interface with no members.
  /// </summary>
  public interface IAccountInfo { }

  public interface IAppAccountInfo { }

  public interface IAccount { }

  public interface IEventRouting { }

  // Callbacks handed to native code.
  [return: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )]
  unsafe public delegate bool StoreValueDelegate( char* key, char* val );
  /// <summary>
  /// Returns a pointer to the loaded text.
  /// </summary>
  unsafe public delegate char* LoadValueDelegate( char* key );
  /// <summary>
  /// Native license objects before and after the change.
  /// </summary>
  unsafe public delegate void LicenseChangedDelegate( lil.ILicense* oldLicense, lil.ILicense* newLicense );
  public delegate void AccountChangedDelegate( );
  unsafe public delegate void JsonEventDelegate( char* requestId, lil.IJsonValue* @params, lil.IRoutingParameters* routingParams );
  unsafe public delegate void StringEventDelegate( char* eventId, char* @params, lil.IRoutingParameters* routingParams );
  /// <summary>
  /// data points to dataSize bytes.
  /// </summary>
  unsafe public delegate void BinEventDelegate( char* eventId, byte* data, uint dataSize, lil.IRoutingParameters* routingParams );

  // Handlers an application registers with the event routing.
  public delegate void JsonEventHandler( string requestId, IJsonValue @params, IRoutingParameters routingParams );
  public delegate void StringEventHandler( string eventId, string @params, IRoutingParameters routingParams );
  /// <summary>
  /// The managed form gets the bytes as an array.
  /// </summary>
  public delegate void BinEventHandler( string eventId, byte[] data, IRoutingParameters routingParams );
  /// <summary>
  /// Request handlers return the reply in the same form as the request.
  /// </summary>
  public delegate IJsonValue JsonRequestHandler( string requestId, IJsonValue @params, IRoutingParameters routingParams );
  public delegate string StringRequestHandler( string requestId, string @params, IRoutingParameters routingParams );
  public delegate byte[] BinRequestHandler( string requestId, byte[] data, IRoutingParameters routingParams );
}
