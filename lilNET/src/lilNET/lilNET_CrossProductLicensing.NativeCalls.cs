/*
 * Connects the managed cross-product licensing callbacks to a native licensing object. The
 * connector owns a raw callback table allocated with Module1.@new. CrossProductLicensing hands
 * that table to Module1.CreateCrossProductLicensing and keeps the native implementation pointer it
 * returns. Dispose releases that implementation before the connector.
 */
namespace lilNET
{
  public partial class CrossProductLicensingCallbacksConnector
  {
    unsafe public CrossProductLicensingCallbacksConnector( CrossProductLicensingCallbacks callbacks )
    {
      m_managedCallbacks = new CrossProductLicensingCallbacksManaged( callbacks );
      // The table is raw native memory of the struct's size and is freed in FinalizeObject with
      // the same size.
      m_nativeCallbacks = (CrossProductLicensingCallbacksUnmanaged*)Module1.@new( (uint)sizeof( CrossProductLicensingCallbacksUnmanaged ) );
    }

    protected void DisposeObject()
    {
      FinalizeObject();
    }

    unsafe protected void FinalizeObject()
    {
      // Each release step nulls or checks its field, so calling this more than once does nothing
      // more.
      if ( m_nativeCallbacks != null )
      {
        Module1.delete( m_nativeCallbacks, (uint)sizeof( CrossProductLicensingCallbacksUnmanaged ) );
        m_nativeCallbacks = null;
      }
      if ( m_gchGetUrl.IsAllocated ) m_gchGetUrl.Free();
      if ( m_gchIAC.IsAllocated ) m_gchIAC.Free();
    }
  }

  public partial class CrossProductLicensing
  {
    /// <summary>
    /// No setting is read here; the callbacks are kept for the native side.
    /// </summary>
    unsafe public CrossProductLicensing( CrossProductLicensingSettings settings, CrossProductLicensingCallbacks callbacks )
    {
      m_callbackConnector = new CrossProductLicensingCallbacksConnector( callbacks );
      m_impl = Module1.CreateCrossProductLicensing( m_callbackConnector.m_nativeCallbacks );
    }

    /// <summary>
    /// A JSON array with one object per active license.
    /// </summary>
    unsafe public virtual IJsonValue GetActiveLicenses( )
    {
      return new JsonValue( m_impl->GetActiveLicenses( ) );
    }

    unsafe public virtual void InstallAndActivate( string walletKey, string correlationId, string containerId, string requestId )
    {
      // fixed pins the four strings; their pointers are valid only inside this block.
      fixed ( char* wk = walletKey, corr = correlationId, cid = containerId, req = requestId )
      {
        // A failing native result becomes an exception that carries the operation's name.
        LilException.ThrowIfFailed( m_impl->InstallAndActivate( wk, corr, cid, req ), "InstallAndActivate" );
      }
    }

    unsafe public virtual void Activate( string code_description )
    {
      fixed ( char* cd = code_description )
      {
        LilException.ThrowIfFailed( m_impl->Activate( cd ), "Activate" );
      }
    }

    /// <summary>
    /// The native object goes first, so it never calls into a released callback table.
    /// </summary>
    protected void DisposeObject()
    {
      FinalizeObject();
      m_callbackConnector.Dispose();
    }

    unsafe protected void FinalizeObject()
    {
      if ( m_impl != null )
      {
        m_impl->Release();
        // Setting the pointer to null makes a second call skip Release.
        m_impl = null;
      }
    }
  }
}
