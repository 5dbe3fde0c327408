// Stand-in for the native licensing library (lil) that lilNET wraps: outside code and a licence
// server, not to be had here. Written from the calls lilNET makes. It always refuses: the current
// licence is "unlicensed", no trial is offered or accepted, and every activation fails with an
// error code. Its objects live in native (HGlobal) memory, as lilNET's pointers expect.
using System;
using System.Runtime.InteropServices;

namespace lil
{
  internal static unsafe class Native
  {
    // The error codes this library answers with (lilNET's LilException knows their descriptions).
    public const uint UnknownWalletKey = 2684420098u;
    public const uint LicenseNotUsable = 2868903939u;

    public static T* Alloc<T>( ) where T : unmanaged
    {
      T* p = (T*)Marshal.AllocHGlobal( sizeof( T ) );
      *p = default( T );
      return p;
    }

    public static void Free( void* p )
    {
      Marshal.FreeHGlobal( (IntPtr)p );
    }
  }

  public unsafe struct ILicense
  {
    public int m_type;             // 0 unlicensed, 1 trial, 2 full, 3 monthly, 4 yearly
    public byte m_expired;
    public int m_billingMode;      // 0 manual, 1 automatic
    public long m_expirationDate;  // seconds since 1970
    public long m_creationDate;    // seconds since 1970
    public char* m_schemaId;
    public char* m_walletKey;
    public char* m_containerId;
  }

  public unsafe struct ILicenseLogic
  {
    public LicenseLogicCallbacks* m_callbacks;
    // All zero: no licence, nothing expired, no key.
    public ILicense m_current;

    public ILicense* GetCurrentLicense( )
    {
      fixed ( ILicense* current = &m_current )
      {
        return current;
      }
    }

    // There is no licence server to ask, so the licence stays as it is.
    public uint UpdateCurrentLicense( ) { return 0; }

    public int GetAvailableTrials( char*** trials )
    {
      *trials = null;
      return 0;
    }

    public uint AcceptTrial( char* trial ) { return Native.LicenseNotUsable; }

    public uint SwitchToTrial( ) { return Native.LicenseNotUsable; }

    public uint InsertActivationCode( char* walletKey, char* containerId, char* correlationId, char* firstName,
      char* lastName, char* email, char* postalCode, char* languageCode )
    {
      return Native.UnknownWalletKey;
    }

    public void Release( )
    {
      fixed ( ILicenseLogic* self = &this )
      {
        Native.Free( self );
      }
    }
  }

  public unsafe struct IJsonValue
  {
    public char* m_text;

    public static IJsonValue* Create( string text )
    {
      IJsonValue* value = Native.Alloc<IJsonValue>( );
      value->m_text = (char*)Marshal.StringToHGlobalUni( text );
      return value;
    }

    public void Release( )
    {
      Native.Free( m_text );
      fixed ( IJsonValue* self = &this )
      {
        Native.Free( self );
      }
    }
  }

  public unsafe struct ICrossProductLicensing
  {
    public CrossProductLicensingCallbacksUnmanaged* m_callbacks;

    // No product holds a licence: an empty JSON array.
    public IJsonValue* GetActiveLicenses( ) { return IJsonValue.Create( "[]" ); }

    public uint InstallAndActivate( char* walletKey, char* correlationId, char* containerId, char* requestId )
    {
      return Native.UnknownWalletKey;
    }

    public uint Activate( char* codeDescription ) { return Native.UnknownWalletKey; }

    public void Release( )
    {
      fixed ( ICrossProductLicensing* self = &this )
      {
        Native.Free( self );
      }
    }
  }

  public unsafe struct IAccount
  {
    public AccountCallbacks* m_callbacks;

    public void Release( )
    {
      fixed ( IAccount* self = &this )
      {
        Native.Free( self );
      }
    }
  }

  public unsafe struct IAccountInfo
  {
    // No account is signed in, so there is no ticket.
    public char* GetTicket( char* key ) { return null; }

    public IJsonValue* ToJson( ) { return IJsonValue.Create( "{}" ); }

    public void Release( )
    {
      fixed ( IAccountInfo* self = &this )
      {
        Native.Free( self );
      }
    }
  }

  public unsafe struct IAppAccountInfo
  {
    public void Release( )
    {
      fixed ( IAppAccountInfo* self = &this )
      {
        Native.Free( self );
      }
    }
  }

  public struct IRoutingParameters
  {
  }

  // One registration of a handler with the event routing; releasing it unregisters the handler.
  public unsafe struct IRefCountedObject
  {
    public IEventRouting* m_routing;
    public IRefCountedObject* m_next;
    public char* m_eventId;
    public int m_kind;
    public IntPtr m_handler;

    public void Release( )
    {
      fixed ( IRefCountedObject* self = &this )
      {
        IRefCountedObject** link = &m_routing->m_first;
        while ( *link != null && *link != self )
        {
          link = &( *link )->m_next;
        }
        if ( *link == self )
        {
          *link = m_next;
        }
        Native.Free( m_eventId );
        Native.Free( self );
      }
    }
  }

  // Routes the events of this process to the handlers registered for their id.
  public unsafe struct IEventRouting
  {
    private const int JsonEvent = 0, StringEvent = 1, BinEvent = 2;

    public IRefCountedObject* m_first;

    public IRefCountedObject* RegisterJsonEventHandler( char* eventId, JsonEventHandlerUnmanaged* handler )
    {
      return Register( eventId, JsonEvent, handler->m_onJsonEvent );
    }

    public IRefCountedObject* RegisterStringEventHandler( char* eventId, StringEventHandlerUnmanaged* handler )
    {
      return Register( eventId, StringEvent, handler->m_onStringEvent );
    }

    public IRefCountedObject* RegisterBinEventHandler( char* eventId, BinEventHandlerUnmanaged* handler )
    {
      return Register( eventId, BinEvent, handler->m_onBinEvent );
    }

    private IRefCountedObject* Register( char* eventId, int kind, IntPtr handler )
    {
      IRefCountedObject* registration = Native.Alloc<IRefCountedObject>( );
      fixed ( IEventRouting* self = &this )
      {
        registration->m_routing = self;
      }
      registration->m_eventId = (char*)Marshal.StringToHGlobalUni( new string( eventId ) );
      registration->m_kind = kind;
      registration->m_handler = handler;
      registration->m_next = m_first;
      m_first = registration;
      return registration;
    }

    // The handler is read before the call, so a handler may unregister itself while it runs.
    private IntPtr Next( ref IRefCountedObject* r, int kind, char* eventId )
    {
      for ( ; r != null; r = r->m_next )
      {
        if ( r->m_kind == kind && new string( r->m_eventId ) == new string( eventId ) )
        {
          IntPtr handler = r->m_handler;
          r = r->m_next;
          return handler;
        }
      }
      return IntPtr.Zero;
    }

    public void RouteJsonEvent( char* eventId, IJsonValue* @params )
    {
      IRefCountedObject* r = m_first;
      for ( IntPtr h = Next( ref r, JsonEvent, eventId ); h != IntPtr.Zero; h = Next( ref r, JsonEvent, eventId ) )
        ( (delegate* unmanaged[Stdcall]<char*, IJsonValue*, IRoutingParameters*, void>)h )( eventId, @params, null );
    }

    public void RouteStringEvent( char* eventId, char* @params )
    {
      IRefCountedObject* r = m_first;
      for ( IntPtr h = Next( ref r, StringEvent, eventId ); h != IntPtr.Zero; h = Next( ref r, StringEvent, eventId ) )
        ( (delegate* unmanaged[Stdcall]<char*, char*, IRoutingParameters*, void>)h )( eventId, @params, null );
    }

    public void RouteBinEvent( char* eventId, byte* data, uint dataSize )
    {
      IRefCountedObject* r = m_first;
      for ( IntPtr h = Next( ref r, BinEvent, eventId ); h != IntPtr.Zero; h = Next( ref r, BinEvent, eventId ) )
        ( (delegate* unmanaged[Stdcall]<char*, byte*, uint, IRoutingParameters*, void>)h )( eventId, data, dataSize, null );
    }
  }
}
