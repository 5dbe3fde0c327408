using System;

namespace lilNET
{
  /// <summary>
  /// Holds the application's callbacks for the connector below; may be null.
  /// </summary>
  public class CrossProductLicensingCallbacksManaged
  {
    public CrossProductLicensingCallbacks m_callbacks = null;

    public CrossProductLicensingCallbacksManaged( CrossProductLicensingCallbacks callbacks )
    {
      m_callbacks = callbacks;
    }
  }

  public partial class CrossProductLicensingCallbacksConnector : IDisposable
  {
    /// <summary>
    /// Delegate target; must outlive native use of the callback table.
    /// </summary>
    public CrossProductLicensingCallbacksManaged m_managedCallbacks;
    unsafe public CrossProductLicensingCallbacksUnmanaged* m_nativeCallbacks;

    // These need to be stored in this object to avoid garbage collection of delegates
    public System.Runtime.InteropServices.GCHandle m_gchGetUrl;
    /// <summary>
    /// Pins the install-and-activate callback delegate; m_gchGetUrl pins the URL delegate.
    /// </summary>
    public System.Runtime.InteropServices.GCHandle m_gchIAC;

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeObject();
        return ;
      }
      FinalizeObject();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~CrossProductLicensingCallbacksConnector()
    {
      Dispose( false );
    }
  };

  public partial class CrossProductLicensing : ICrossProductLicensing, IDisposable
  {
    /// <summary>
    /// Native licensing implementation, released on dispose or finalization.
    /// </summary>
    unsafe protected lil.ICrossProductLicensing* m_impl;

    // This connector needs to be stored so that native code can callback to it and
    // held in memory so that it does not get garbage collected.
    protected CrossProductLicensingCallbacksConnector m_callbackConnector;

    public virtual int GetInterfaceVersion( ) { return 1; }
    
    /// <summary>
    /// Serializes the JSON and forwards it to the string overload; a null argument throws here.
    /// </summary>
    public virtual void Activate(IJsonValue code_description)
    {
      Activate( code_description.ToString() );
    }

    /// <summary>
    /// Dispose releases the connector and native object; the finalizer path does native cleanup
    /// only.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeObject();
        return ;
      }
      FinalizeObject();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~CrossProductLicensing()
    {
      Dispose( false );
    }
  };
}
