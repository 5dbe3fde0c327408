// Stand-in for the native side that the C++/CLI build of lilNET links in: the module statics
// (Module1: allocation, the callback tables' constructors, exception_ptr helpers, and the entry
// points of the native licensing library) and the native callback tables lilNET fills in.
// Outside code, written from lilNET's calls; the library behind it always refuses (see lil.cs).
using System;
using System.Runtime.InteropServices;

public struct ArchiveOperations
{
  public int m_storeValue;
  public int m_loadValue;
}

// lilNET hands the function pointers over cast to int (lilNET_main.cs:233 ...); the tables keep
// what they are handed. This library stores no value and changes no licence, so it never calls them.
[StructLayout( LayoutKind.Sequential, Size = 20 )]
public struct LicenseLogicCallbacks
{
  public ArchiveOperations m_archiveOperations;
  public int m_licenseChanged;
}

[StructLayout( LayoutKind.Sequential, Size = 20 )]
public struct AccountCallbacks
{
  public ArchiveOperations m_archiveOperations;
  public int m_accountChanged;
}

public struct JsonEventHandlerUnmanaged
{
  public IntPtr m_onJsonEvent;
}

public struct StringEventHandlerUnmanaged
{
  public IntPtr m_onStringEvent;
}

public struct BinEventHandlerUnmanaged
{
  public IntPtr m_onBinEvent;
}

public struct JsonRequestHandlerUnmanaged
{
}

public struct StringRequestHandlerUnmanaged
{
}

public struct BinRequestHandlerUnmanaged
{
}

public struct CrossProductLicensingCallbacksUnmanaged
{
}

public static unsafe class Module1
{
  private static lil.IEventRouting* s_eventRouting;

  public static void* @new( uint size )
  {
    return (void*)Marshal.AllocHGlobal( (int)size );
  }

  public static void delete( void* p, uint size )
  {
    Marshal.FreeHGlobal( (IntPtr)p );
  }

  // Constructors of the callback tables: a table with no function set yet.
  public static LicenseLogicCallbacks* bjb( LicenseLogicCallbacks* p )
  {
    *p = default( LicenseLogicCallbacks );
    return p;
  }

  public static AccountCallbacks* bjc( AccountCallbacks* p )
  {
    *p = default( AccountCallbacks );
    return p;
  }

  // Frees a string buffer the marshalling helpers allocated.
  public static void bio( sbyte* p )
  {
    Marshal.FreeHGlobal( (IntPtr)p );
  }

  // std::exception_ptr is 8 bytes; no exception ever crosses this library, so copies hold nothing.
  public static void __ExceptionPtrCopy( void* dest, void* src )
  {
    *(long*)dest = *(long*)src;
  }

  public static void __ExceptionPtrDestroy( void* p )
  {
    *(long*)p = 0;
  }

  public static lil.ILicenseLogic* CreateLicenseLogic( LicenseLogicCallbacks* callbacks )
  {
    lil.ILicenseLogic* logic = lil.Native.Alloc<lil.ILicenseLogic>( );
    logic->m_callbacks = callbacks;
    return logic;
  }

  public static lil.IAccount* CreateAccount( AccountCallbacks* callbacks )
  {
    lil.IAccount* account = lil.Native.Alloc<lil.IAccount>( );
    account->m_callbacks = callbacks;
    return account;
  }

  public static lil.ICrossProductLicensing* CreateCrossProductLicensing( CrossProductLicensingCallbacksUnmanaged* callbacks )
  {
    lil.ICrossProductLicensing* licensing = lil.Native.Alloc<lil.ICrossProductLicensing>( );
    licensing->m_callbacks = callbacks;
    return licensing;
  }

  // One event routing per process; it lives as long as the process.
  public static lil.IEventRouting* GetEventRouting( )
  {
    if ( s_eventRouting == null )
    {
      s_eventRouting = lil.Native.Alloc<lil.IEventRouting>( );
    }
    return s_eventRouting;
  }
}
