using System;
using System.Runtime.InteropServices;

namespace lilNET
{
  public partial class LicenseLogicCallbacksManaged
  {
    /// <summary>
    /// Hands the value to native code as a UTF-16 string in HGlobal memory, which the caller
    /// frees; null when no callbacks are set or the callback threw.
    /// </summary>
    unsafe public char* LoadValue(char* key)
    {
      try
      {
        if ( m_callbacks != null )
        {
          return (char*)Marshal.StringToHGlobalUni( m_callbacks.LoadValue( Marshal.PtrToStringUni( (IntPtr)key ) ) );
        }
      }
      catch ( Exception ex )
      { }

      return null;
    }
  }

  public partial class AccountCallbacksManaged
  {
    /// <summary>
    /// Same contract as LicenseLogicCallbacksManaged.LoadValue.
    /// </summary>
    unsafe public char* LoadValue(char* key)
    {
      try
      {
        if ( m_callbacks != null )
        {
          return (char*)Marshal.StringToHGlobalUni( m_callbacks.LoadValue( Marshal.PtrToStringUni( (IntPtr)key ) ) );
        }
      }
      catch ( Exception ex )
      { }

      return null;
    }
  }

  public partial class LicenseLogicCallbackConnector
  {
    protected void DisposeObject()
    {
      FinalizeObject();
    }

    unsafe protected void FinalizeObject()
    {
      if ( m_nativeCallbacks != null )
      {
        Module1.delete( m_nativeCallbacks, 20u );
        m_nativeCallbacks = null;
      }
      if ( m_gchStoreValue.IsAllocated ) m_gchStoreValue.Free();
      if ( m_gchLoadValue.IsAllocated ) m_gchLoadValue.Free();
      if ( m_gchLicenseChanged.IsAllocated ) m_gchLicenseChanged.Free();
    }
  }

  public partial class AccountCallbackConnector
  {
    protected void DisposeObject()
    {
      FinalizeObject();
    }

    unsafe protected void FinalizeObject()
    {
      if ( m_nativeCallbacks != null )
      {
        Module1.delete( m_nativeCallbacks, 20u );
        m_nativeCallbacks = null;
      }
      if ( m_gchStoreValue.IsAllocated ) m_gchStoreValue.Free();
      if ( m_gchLoadValue.IsAllocated ) m_gchLoadValue.Free();
      if ( m_gchAccountChanged.IsAllocated ) m_gchAccountChanged.Free();
    }
  }

  public partial class AccountInfoImpl
  {
    unsafe public virtual string GetTicket( string key )
    {
      fixed ( char* k = key )
      {
        return new string( m_ai->GetTicket( k ) );
      }
    }

    unsafe public virtual JsonValue ToJson( )
    {
      return new JsonValue( m_ai->ToJson( ) );
    }

    protected void DisposeObject( )
    {
      FinalizeObject( );
    }

    unsafe protected void FinalizeObject( )
    {
      if ( m_ai != null )
      {
        m_ai->Release( );
        m_ai = null;
      }
    }
  }

  public partial class AppAccountInfoImpl
  {
    protected void DisposeObject( )
    {
      FinalizeObject( );
    }

    unsafe protected void FinalizeObject( )
    {
      if ( m_aai != null )
      {
        m_aai->Release( );
        m_aai = null;
      }
    }
  }

  public partial class Account
  {
    /// <summary>
    /// No setting is read here; the callbacks store the native values and hear of account
    /// changes.
    /// </summary>
    unsafe public Account( IAccountSettings settings, IAccountCallbacks callbacks )
    {
      m_callbackConnector = new AccountCallbackConnector( callbacks );
      m_acc = Module1.CreateAccount( m_callbackConnector.m_nativeCallbacks );
    }

    /// <summary>
    /// The native account goes first, so it never calls into a released callback table.
    /// </summary>
    protected void DisposeObject()
    {
      FinalizeObject();
      m_callbackConnector.Dispose();
    }

    unsafe protected void FinalizeObject()
    {
      if ( m_acc != null )
      {
        m_acc->Release();
        m_acc = null;
      }
    }
  }

  public partial class LilException
  {
    /// <summary>
    /// Native calls answer 0 on success, otherwise one of the error codes above.
    /// </summary>
    internal static void ThrowIfFailed( uint code, string operation )
    {
      if ( code != 0 )
      {
        throw new LilException( code, operation + " failed." );
      }
    }
  }

  public partial class ConstJsonValue
  {
    /// <summary>
    /// The JSON text of the value.
    /// </summary>
    unsafe override public string ToString( )
    {
      return m_const_val != null ? new string( m_const_val->m_text ) : "";
    }
  }

  public partial class JsonValue
  {
    /// <summary>
    /// Takes ownership of the native value.
    /// </summary>
    unsafe public JsonValue( lil.IJsonValue* val ) : base( val )
    {
      m_val = val;
    }

    protected void DisposeObject()
    {
      FinalizeObject();
    }

    unsafe protected void FinalizeObject()
    {
      if ( m_val != null )
      {
        m_val->Release();
        m_val = null;
        m_const_val = null;
      }
    }
  }
}
