/*
 * Provides the managed side of the licensing interop. Applications subclass
 * CrossProductLicensingSettings and CrossProductLicensingCallbacks or implement the callback
 * interfaces. The *CallbacksManaged classes turn native pointer arguments into managed values and
 * forward them. The connectors allocate a native callback block and write into it function
 * pointers for delegates that GCHandles keep alive. Account, AccountInfoImpl, AppAccountInfoImpl
 * and JsonValue wrap native interface pointers behind one Dispose pattern, while ConstJsonValue
 * wraps one without owning it. LilException carries a numeric code whose known values come from
 * its static constructor and map to text through ErrorCodeDescription.
 */
using System;
using System.Runtime.InteropServices;

namespace lilNET
{
  /// <summary>
  /// Only GetProductId must be supplied; the rest return fixed defaults (interface version 1, not
  /// beta, not business, language 1033) unless a subclass overrides them.
  /// </summary>
  public abstract class CrossProductLicensingSettings
  {
    public abstract string GetProductId();

    public virtual int GetInterfaceVersion( ) { return 1; }

    // Important note!
    // It is needed to return [MarshalAs(UnmanagedType.U1)] attribute for boolean functions!
    // http://stackoverflow.com/questions/950616/c-sharp-bool-type-marshaling
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsBeta( ) { return false; }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsBusiness( ) { return false; }

    public virtual int GetLanguage( ) { return 1033; }
  }

  /// <summary>
  /// Every method has a working default, so a subclass overrides only what it needs.
  /// </summary>
  public class CrossProductLicensingCallbacks
  {
    public virtual int GetInterfaceVersion( ) { return 1; }

    /// <summary>
    /// Returns an empty string for every cfg_id unless overridden.
    /// </summary>
    public virtual string GetUrl( string cfg_id ) { return ""; }

    /// <summary>
    /// Does nothing by default, so requestId, step, code and description are dropped unless a
    /// subclass overrides it.
    /// </summary>
    public virtual void InstallAndActivateCallback(
      string requestId,string step,int code, string description)
    { }
  }
  
  /// <summary>
  /// Plain data holder; every field starts as null and nothing here checks or normalizes them.
  /// </summary>
  public class CustomerData
  {
    public string firstName;
    public string lastName;
    public string email;
    public string postalCode;
    public string languageCode;
  }

  // ****************************************
  // LicenseLogic callbacks section
  // ****************************************

  // C# implementation of LicenseLogic callbacks which will be called from native code
  public partial class LicenseLogicCallbacksManaged
  {
    /// <summary>
    /// May be null; StoreValue then returns false and LicenseChanged does nothing.
    /// </summary>
    public ILicenseLogicCallbacks m_callbacks = null;

    public LicenseLogicCallbacksManaged( ILicenseLogicCallbacks callbacks )
    {
      m_callbacks = callbacks;
    }

    /// <summary>
    /// Returns true only when m_callbacks is set and its StoreValue returns without throwing; a
    /// null m_callbacks or any exception yields false, marshalled to native code as a one-byte
    /// bool.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe public bool StoreValue(char* key,char* val)
    {
      try
      {
        if ( m_callbacks != null )
        {
          m_callbacks.StoreValue( Marshal.PtrToStringUni( (IntPtr)key ),Marshal.PtrToStringUni( (IntPtr)val ) );
          return true;
        }
      }
      catch ( Exception ex )
      { }

      return false;
    }

    /// <summary>
    /// Each pointer gets its own new License wrapper before the callback runs, and any exception is
    /// swallowed here so none reaches the native caller.
    /// </summary>
    unsafe public void LicenseChanged(lil.ILicense* oldLicense,lil.ILicense* newLicense)
    {
      try
      {
        if ( m_callbacks != null )
        {
          m_callbacks.LicenseChanged( new License( oldLicense ), new License( newLicense ) );
        }
      }
      catch ( Exception ex ) { }
    }
  }

  // C# implementation of Account callbacks which will be called from native code
  public partial class AccountCallbacksManaged
  {
    public IAccountCallbacks m_callbacks = null;

    public AccountCallbacksManaged( IAccountCallbacks callbacks )
    {
      m_callbacks = callbacks;
    }

    /// <summary>
    /// Same contract as the license-logic StoreValue: true only after a non-throwing call on a
    /// non-null m_callbacks, false otherwise.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe public bool StoreValue(char* key, char* val)
    {
      try
      {
        if ( m_callbacks != null )
        {
          m_callbacks.StoreValue( Marshal.PtrToStringUni( (IntPtr)key ), Marshal.PtrToStringUni( (IntPtr)val ) );
          return true;
        }
      }
      catch ( Exception ex )
      { }

      return false;
    }

    /// <summary>
    /// Forwards the notification without data; a null m_callbacks or a thrown exception is silently
    /// ignored.
    /// </summary>
    public void AccountChanged()
    {
      try
      {
        if ( m_callbacks != null )
        {
          m_callbacks.AccountChanged();
        }
      }
      catch ( Exception ex ) { }
    }
  }

  public partial class LicenseLogicCallbackConnector : IDisposable
  {
    public LicenseLogicCallbacksManaged m_managedCallbacks;
    /// <summary>
    /// Points at the 20-byte native block built in the constructor; the three function-pointer
    /// slots written there are how native code reaches m_managedCallbacks.
    /// </summary>
    unsafe public LicenseLogicCallbacks* m_nativeCallbacks;

    // These need to be stored in this object to avoid garbage collection of delegates
    public System.Runtime.InteropServices.GCHandle m_gchStoreValue;
    public System.Runtime.InteropServices.GCHandle m_gchLoadValue;
    public System.Runtime.InteropServices.GCHandle m_gchLicenseChanged;

    /// <summary>
    /// Order matters: the managed wrapper comes first because the delegates bind to its methods,
    /// then the native block is allocated and set up, and only then are delegate pointers written
    /// into it.
    /// </summary>
    unsafe public LicenseLogicCallbackConnector(ILicenseLogicCallbacks callbacks)
    {
      m_managedCallbacks = new LicenseLogicCallbacksManaged( callbacks );

      // Module1.@new returns raw memory; when it returns null, m_nativeCallbacks is set to null
      // and Module1.bjb is not called.
      LicenseLogicCallbacks* callbacksTemp = (LicenseLogicCallbacks*)Module1.@new( 20u );
      // If Module1.bjb throws, constructed stays false, the finally block frees the 20 bytes, and
      // the exception still propagates out of the constructor; on success the block is kept.
      bool constructed = false;
      try
      {
        m_nativeCallbacks = callbacksTemp != null ? Module1.bjb( callbacksTemp ) : null;
        constructed = true;
      }
      finally
      {
        // Release the raw memory if the native constructor failed.
        if ( !constructed )
        {
          Module1.delete( callbacksTemp, 20u );
        }
      }

      // Now we need to assign function pointers
      // Needed to avoid garbage collection of allocated delegates.
      StoreValueDelegate storeValue = new StoreValueDelegate( m_managedCallbacks.StoreValue );
      // A Normal GCHandle keeps the delegate reachable after this local goes out of scope; the
      // delegate cannot be collected until the handle is freed.
      m_gchStoreValue = System.Runtime.InteropServices.GCHandle.Alloc( storeValue );
      // GetFunctionPointerForDelegate returns a native-callable entry for the delegate, and
      // storing it in the block's store slot lets native code call m_managedCallbacks.StoreValue.
      m_nativeCallbacks->m_archiveOperations.m_storeValue = (int)System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate( storeValue).ToPointer();

      LoadValueDelegate loadValue = new LoadValueDelegate( m_managedCallbacks.LoadValue );
      m_gchLoadValue = System.Runtime.InteropServices.GCHandle.Alloc( loadValue );
      m_nativeCallbacks->m_archiveOperations.m_loadValue = (int)System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate( loadValue ).ToPointer();

      // The same create, hold, publish sequence for the license-change notification.
      LicenseChangedDelegate licenseChnaged = new LicenseChangedDelegate( m_managedCallbacks.LicenseChanged );
      m_gchLicenseChanged = System.Runtime.InteropServices.GCHandle.Alloc( licenseChnaged );
      m_nativeCallbacks->m_licenseChanged = (int)System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate( licenseChnaged ).ToPointer();
    }

    /// <summary>
    /// disposing picks DisposeObject for an explicit Dispose and FinalizeObject for the finalizer;
    /// exactly one of them runs per call.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeObject();
        return;
      }
      FinalizeObject();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~LicenseLogicCallbackConnector()
    {
      Dispose( false );
    }
  }

  public partial class AccountCallbackConnector : IDisposable
  {
    public AccountCallbacksManaged m_managedCallbacks;
    unsafe public AccountCallbacks* m_nativeCallbacks;

    // These need to be stored in this object to avoid garbage collection of delegates
    public System.Runtime.InteropServices.GCHandle m_gchStoreValue;
    public System.Runtime.InteropServices.GCHandle m_gchLoadValue;
    public System.Runtime.InteropServices.GCHandle m_gchAccountChanged;

    /// <summary>
    /// Mirrors LicenseLogicCallbackConnector step for step, but calls Module1.bjc on the block and
    /// fills an account-change slot instead of a license-change one.
    /// </summary>
    unsafe public AccountCallbackConnector(IAccountCallbacks callbacks)
    {
      m_managedCallbacks = new AccountCallbacksManaged( callbacks );

      AccountCallbacks* callbacksTemp = (AccountCallbacks*)Module1.@new( 20u );
      bool constructed = false;
      try
      {
        m_nativeCallbacks = callbacksTemp != null ? Module1.bjc( callbacksTemp ) : null;
        constructed = true;
      }
      finally
      {
        // Release the raw memory if the native constructor failed.
        if ( !constructed )
        {
          Module1.delete( callbacksTemp, 20u );
        }
      }

      // Now we need to assign function pointers
      // Needed to avoid garbage collection of allocated delegates.
      StoreValueDelegate storeValue = new StoreValueDelegate( m_managedCallbacks.StoreValue );
      m_gchStoreValue = System.Runtime.InteropServices.GCHandle.Alloc( storeValue );
      m_nativeCallbacks->m_archiveOperations.m_storeValue = (int)System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate( storeValue ).ToPointer();

      LoadValueDelegate loadValue = new LoadValueDelegate( m_managedCallbacks.LoadValue );
      m_gchLoadValue = System.Runtime.InteropServices.GCHandle.Alloc( loadValue );
      m_nativeCallbacks->m_archiveOperations.m_loadValue = (int)System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate( loadValue ).ToPointer();

      AccountChangedDelegate accountChanged = new AccountChangedDelegate( m_managedCallbacks.AccountChanged );
      m_gchAccountChanged = System.Runtime.InteropServices.GCHandle.Alloc( accountChanged );
      m_nativeCallbacks->m_accountChanged = (int)System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate( accountChanged ).ToPointer();
    }

    /// <summary>
    /// As in LicenseLogicCallbackConnector, explicit disposal and finalization take different
    /// cleanup methods.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeObject();
        return;
      }
      FinalizeObject();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~AccountCallbackConnector()
    {
      Dispose( false );
    }
  }  // AccountCallbackConnector

  public partial class AccountInfoImpl : IAccountInfo, IDisposable
  {
    unsafe protected lil.IAccountInfo* m_ai;

    /// <summary>
    /// Shortcut for GetTicket with one fixed argument; any other argument requires calling
    /// GetTicket directly.
    /// </summary>
    public virtual string Ticket
    {
      get
      {
        return GetTicket( "DEVT" );
      }
    }

    /// <summary>
    /// The string form is the JSON serialization, rebuilt through ToJson on every call.
    /// </summary>
    override public string ToString( )
    {
      return ToJson( ).ToString( );
    }

    protected virtual void Dispose(bool disposing)
    {
      if ( disposing )
      {
        DisposeObject( );
        return;
      }
      FinalizeObject( );
    }

    public void Dispose( )
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~AccountInfoImpl( )
    {
      Dispose( false );
    }
  };

  public partial class AppAccountInfoImpl : IAppAccountInfo, IDisposable
  {
    unsafe protected lil.IAppAccountInfo* m_aai;

    protected virtual void Dispose(bool disposing)
    {
      if ( disposing )
      {
        DisposeObject( );
        return;
      }
      FinalizeObject( );
    }

    public void Dispose( )
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~AppAccountInfoImpl( )
    {
      Dispose( false );
    }
  };

  public partial class Account : IAccount, IDisposable
  {
    unsafe protected lil.IAccount* m_acc;

    // This connector needs to be stored so that native code can callback to it and
    // held in memory so that it does not get garbage collected.
    protected AccountCallbackConnector m_callbackConnector;

    public virtual int GetInterfaceVersion( ) { return 1; }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeObject();
        return;
      }
      FinalizeObject();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Runs only if Dispose was never called, because Dispose() suppresses finalization.
    /// </summary>
    ~Account()
    {
      Dispose( false );
    }
  };

  public partial class LilException : Exception
  {
    /// <summary>
    /// The raw code passed to the constructor; ErrorCode exposes it and ErrorCodeDescription maps
    /// it to text.
    /// </summary>
    protected UInt32 m_code;

    public LilException(uint code,string message) : base(message)
    {
      m_code = code;
    }

    /// <summary>
    /// Example: m_code 2147483646 gives "Operation failed with code 2147483646, message: " then
    /// base.ToString(), which includes the type name, message and stack trace, then ", details:
    /// Initialization was not called yet."
    /// </summary>
    override public string ToString()
    {
      UInt32 code = m_code;
      string s = "Operation failed with code " + code.ToString();

      return s + ", message: " + base.ToString() + ", details: " + ErrorCodeDescription;
    }

    /// <summary>
    /// Static fields, not constants, assigned once in the static constructor; since they are not
    /// compile-time constants, ErrorCodeDescription compares them in an if chain rather than a
    /// switch.
    /// </summary>
    static public UInt32 EC_CustomerDataNeeded;
    static public UInt32 EC_NotInitialized;
    static public UInt32 EC_AlreadyInitialized;
    static public UInt32 EC_AccountNeeded;
    static public UInt32 EC_ActivationCodeOveruse;
    static public UInt32 EC_ActivationCodeDisabled;
    static public UInt32 EC_ActivationCodeNotSupported;
    static public UInt32 EC_ActivationCodeInvalid;
    static public UInt32 EC_UnknownWalletKey;
    static public UInt32 EC_LicenseNotUsable;
    static public UInt32 EC_LicenseExpired;
    static public UInt32 EC_InvalidApplication;
    static public UInt32 EC_AuthenticationFailed;
    static public UInt32 EC_ApplicationNotAllowed;
    static public UInt32 EC_AttackProtection;
    static public UInt32 EC_AttackProtection_concurrentAccess;
    static public UInt32 EC_InvalidData;
    static public UInt32 EC_WalletKeyNotFound;
    static public UInt32 EC_AccountNotVerified;
    static public UInt32 EC_SocialEmailMissing_OR_ConnectedToOtherAccount;
    static public UInt32 EC_SocialNotVerified;
    static public UInt32 EC_AccountAlreadyHasSocialLogin;

    public UInt32 ErrorCode
    {
      get
      {
        return m_code;
      }
    }

    /// <summary>
    /// Compares m_code with each known field in turn and returns the first matching text; a code
    /// with no branch, such as EC_AttackProtection_concurrentAccess, or any unlisted value yields
    /// an empty string.
    /// </summary>
    public string ErrorCodeDescription
    {
      get
      {
        UInt32 ec = m_code;
        // Language specific error codes:
        if ( ec == EC_NotInitialized )
          return "Initialization was not called yet.";
        if ( ec == EC_AlreadyInitialized )
          return "Attempt to initialize already initialized object.";
        if ( ec == EC_InvalidApplication )
          return 
            "Application cannot be determined based on Vaar headers.";
        // Software License Service response errors:
        if ( ec == EC_ActivationCodeOveruse )
          return
            "Activation code was used too many times.";
        if ( ec == EC_ActivationCodeDisabled )
          return "Activation code was disabled.";
        if ( ec == EC_ActivationCodeNotSupported )
          return "Activation code is not supported.";
        if ( ec == EC_ActivationCodeInvalid )
          return "Activation code does not have valid format.";
        if ( ec == EC_UnknownWalletKey )
          return "Provided wallet key is not known by backends.";
        if ( ec == EC_LicenseNotUsable )
          return "Provided license is not usable for activation of this product.";
        if ( ec == EC_LicenseExpired )
          return "Provided license is expired.";
        if ( ec == EC_AuthenticationFailed )
          return "Provided account token is not valid.";
        if ( ec == EC_ApplicationNotAllowed )
          return "Application is not allowed (application cannot use this API).";
        if ( ec == EC_AttackProtection )
          return "Attacks protection - rate limitation - too many requests for source IP/account identity (ticket).";
        if ( ec == EC_InvalidData )
          return "Provided data are not valid.";
        if ( ec == EC_WalletKeyNotFound )
          return "There is no subscription for the wallet key, invalid credentials for \"login by ticket\".";
        if ( ec == EC_AccountNotVerified )
          return "Account is not verified yet, email already sent for \"resend registration email\".";
        if ( ec == EC_SocialEmailMissing_OR_ConnectedToOtherAccount )
          return "For social login: social service is unable to provide email, for ConnectWkToAccount: subscription is connected to an account that is different from the account for the ticket.";
        if ( ec == EC_SocialNotVerified )
          return "Social not verified - social service (facebook, google) has unverified account.";
        if ( ec == EC_AccountAlreadyHasSocialLogin )
          return "Account already has social login.";
        if ( ec == EC_CustomerDataNeeded )
          return "You need provide customer data for activation using provided activation code.";
        if ( ec == EC_AccountNeeded )
          return "You need to activate the code on web.";
        return "";
      }
    }

    /// <summary>
    /// Runs before any static field is read or any instance is created, so every comparison in
    /// ErrorCodeDescription sees the assigned values.
    /// </summary>
    static LilException()
    {
      // If two fields ever held the same value, ErrorCodeDescription would return the text of
      // whichever one it checks first.
      EC_AccountAlreadyHasSocialLogin = 2684420201u;
      EC_SocialNotVerified = 2684420200u;
      EC_SocialEmailMissing_OR_ConnectedToOtherAccount = 2684420199u;
      EC_AccountNotVerified = 2684420198u;
      EC_WalletKeyNotFound = 2684420197u;
      EC_InvalidData = 2684420196u;
      EC_AttackProtection_concurrentAccess = 2684420103u;
      EC_AttackProtection = 2684420102u;
      EC_ApplicationNotAllowed = 2684420101u;
      EC_AuthenticationFailed = 2684420100u;
      EC_InvalidApplication = 2684420097u;
      EC_LicenseExpired = 2868903942u;
      EC_LicenseNotUsable = 2868903939u;
      EC_UnknownWalletKey = 2684420098u;
      EC_ActivationCodeInvalid = 2868903947u;
      EC_ActivationCodeNotSupported = 2684354576u;
      EC_ActivationCodeDisabled = 2684354575u;
      EC_ActivationCodeOveruse = 2684354574u;
      EC_AccountNeeded = 2868903950u;
      EC_AlreadyInitialized = 2147483645u;
      EC_NotInitialized = 2147483646u;
      EC_CustomerDataNeeded = 2868903945u;
    }
  };

  /// <summary>
  /// Fixed to EC_CustomerDataNeeded; its Message differs from the ErrorCodeDescription text, and
  /// ToString shows both.
  /// </summary>
  public class CustomerDataNeeded : LilException
  {
    public CustomerDataNeeded() : base(EC_CustomerDataNeeded, "You need to provide customer data")
    {} 
  }

  /// <summary>
  /// Fixed to EC_AccountNeeded, so ErrorCodeDescription returns the text about activating the code
  /// on web.
  /// </summary>
  public class AccountNeeded : LilException
  {
    public AccountNeeded() : base(EC_AccountNeeded, "Account is needed to to complete the operation.")
    { }
  }

  public partial class ConstJsonValue : IJsonValue
  {
    /// <summary>
    /// Stored as passed in; ConstJsonValue has no Dispose or finalizer, so a value wrapped only
    /// here is never released through it.
    /// </summary>
    unsafe protected lil.IJsonValue* m_const_val;

    unsafe public ConstJsonValue(lil.IJsonValue* val)
    {
      m_const_val = val;
    }

    public virtual int GetInterfaceVersion( ) { return 1; }
  }

  public partial class JsonValue : ConstJsonValue, IDisposable
  {
    /// <summary>
    /// Held separately from the inherited m_const_val; JsonValue adds the Dispose pattern that
    /// ConstJsonValue lacks.
    /// </summary>
    unsafe protected lil.IJsonValue* m_val;

    /// <summary>
    /// Same split as the other wrappers: DisposeObject for explicit Dispose, FinalizeObject from
    /// the finalizer.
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

    ~JsonValue()
    {
      Dispose( false );
    }
  };
}
