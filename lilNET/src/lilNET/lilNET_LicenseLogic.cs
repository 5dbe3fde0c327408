using System;
using System.Collections.Generic;

namespace lilNET
{
  /// <summary>
  /// A license as native code reported it; the values are copied, because native code owns the
  /// pointer only for the call that hands it over.
  /// </summary>
  public class License : ILicense
  {
    unsafe public License( lil.ILicense* license )
    {
      if ( license == null )
      {
        return;
      }
      LicenseType = (LicenseTypeAlpha)license->m_type;
      Expired = license->m_expired != 0;
      ExpirationDate = license->m_expirationDate;
      CreationDate = license->m_creationDate;
      SchemaId = new string( license->m_schemaId );
      WalletKey = new string( license->m_walletKey );
      ContainerId = new string( license->m_containerId );
      BillingMode = (BillingModeEnum)license->m_billingMode;
    }

    public LicenseTypeAlpha LicenseType { get; private set; }
    public bool Expired { get; private set; }
    public long ExpirationDate { get; private set; }
    public long CreationDate { get; private set; }
    public string SchemaId { get; private set; }
    public string WalletKey { get; private set; }
    public string ContainerId { get; private set; }
    public BillingModeEnum BillingMode { get; private set; }
  }

  /// <summary>
  /// The license of this product: read it, update it, trials and activation codes. A refused
  /// operation throws LilException with the native error code.
  /// </summary>
  public class LicenseLogic : ILicenseLogic, IDisposable
  {
    unsafe protected lil.ILicenseLogic* m_impl;

    // This connector needs to be stored so that native code can callback to it and
    // held in memory so that it does not get garbage collected.
    protected LicenseLogicCallbackConnector m_callbackConnector;

    /// <summary>
    /// No setting is read here; the callbacks store the native values and hear of license
    /// changes.
    /// </summary>
    unsafe public LicenseLogic( ILicenseLogicSettings settings, ILicenseLogicCallbacks callbacks )
    {
      m_callbackConnector = new LicenseLogicCallbackConnector( callbacks );
      m_impl = Module1.CreateLicenseLogic( m_callbackConnector.m_nativeCallbacks );
    }

    unsafe public virtual ILicense GetCurrentLicense( )
    {
      return new License( m_impl->GetCurrentLicense( ) );
    }

    unsafe public virtual void UpdateCurrentLicense( )
    {
      LilException.ThrowIfFailed( m_impl->UpdateCurrentLicense( ), "UpdateCurrentLicense" );
    }

    unsafe public virtual List<string> GetAvailableTrials( )
    {
      char** trials;
      int count = m_impl->GetAvailableTrials( &trials );
      List<string> result = new List<string>();
      for ( int i = 0; i < count; ++i )
      {
        result.Add( new string( trials[i] ) );
      }
      return result;
    }

    unsafe public virtual void AcceptTrial( string trial )
    {
      fixed ( char* t = trial )
      {
        LilException.ThrowIfFailed( m_impl->AcceptTrial( t ), "AcceptTrial" );
      }
    }

    unsafe public virtual void SwitchToTrial( )
    {
      LilException.ThrowIfFailed( m_impl->SwitchToTrial( ), "SwitchToTrial" );
    }

    /// <summary>
    /// customerData may be null.
    /// </summary>
    unsafe public virtual void InsertActivationCode( string walletKey, string containerId, string correlationId, CustomerData customerData )
    {
      CustomerData cd = customerData ?? new CustomerData();
      fixed ( char* wk = walletKey, cid = containerId, corr = correlationId, first = cd.firstName, last = cd.lastName,
        email = cd.email, postal = cd.postalCode, lang = cd.languageCode )
      {
        LilException.ThrowIfFailed( m_impl->InsertActivationCode( wk, cid, corr, first, last, email, postal, lang ), "InsertActivationCode" );
      }
    }

    /// <summary>
    /// The native logic goes first, so it never calls into a released callback table.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      FinalizeObject();
      if ( disposing )
      {
        m_callbackConnector.Dispose();
      }
    }

    unsafe private void FinalizeObject()
    {
      if ( m_impl != null )
      {
        m_impl->Release();
        m_impl = null;
      }
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~LicenseLogic()
    {
      Dispose( false );
    }
  }
}
