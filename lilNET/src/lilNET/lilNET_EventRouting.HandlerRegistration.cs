/*
 * Lets managed code register handlers for native routing events. EventRouting keeps one connector
 * per event id in m_registrations, and registering an id removes its earlier connector first. Each
 * event connector wraps the handler, allocates a native callback table, pins a delegate with a
 * GCHandle, writes its function pointer into the table and registers the table with the native
 * routing. It keeps the returned registrator. InternalDispose undoes these steps in reverse order.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace lilNET
{
  public partial class EventRouting
  {
    /// <summary>
    /// Routes the events of the process-wide native routing to the handlers registered here.
    /// </summary>
    unsafe public EventRouting( )
    {
      m_impl = Module1.GetEventRouting( );
      m_registrations = new Dictionary<string, object>( );
    }

    unsafe public virtual void RegisterJsonEventHandler( string eventId, JsonEventHandler handler )
    {
      // Removing any earlier connector first means an id keeps one handler, whatever its type.
      UnregisterHandler( eventId );
      m_registrations[eventId] = new JsonEventHandlerConnector( m_impl, eventId, handler );
    }

    unsafe public virtual void RegisterStringEventHandler( string eventId, StringEventHandler handler )
    {
      UnregisterHandler( eventId );
      m_registrations[eventId] = new StringEventHandlerConnector( m_impl, eventId, handler );
    }

    unsafe public virtual void RegisterBinEventHandler( string eventId, BinEventHandler handler )
    {
      UnregisterHandler( eventId );
      m_registrations[eventId] = new BinEventHandlerConnector( m_impl, eventId, handler );
    }

    public virtual void UnregisterAll( )
    {
      // Loops over a copy of the keys, so UnregisterHandler can change the dictionary during the
      // loop.
      foreach ( string id in new List<string>( m_registrations.Keys ) )
      {
        UnregisterHandler( id );
      }
    }
  }

  public partial class JsonEventHandlerConnector
  {
    unsafe public JsonEventHandlerConnector( lil.IEventRouting* routing, string eventId, JsonEventHandler handler )
    {
      m_managedCallbacks = new JsonEventHandlerManaged( handler );
      m_nativeCallbacks = (JsonEventHandlerUnmanaged*)Module1.@new( (uint)sizeof( JsonEventHandlerUnmanaged ) );
      JsonEventDelegate onEvent = new JsonEventDelegate( m_managedCallbacks.OnJsonEvent );
      // A function pointer does not keep its delegate alive, so the GCHandle holds it until
      // InternalDispose frees it.
      m_gch = GCHandle.Alloc( onEvent );
      m_nativeCallbacks->m_onJsonEvent = Marshal.GetFunctionPointerForDelegate( onEvent );
      fixed ( char* id = eventId )
      {
        // The id is pinned only for this call. The registrator returned here is the handle whose
        // Release ends the registration.
        m_registrator = routing->RegisterJsonEventHandler( id, m_nativeCallbacks );
      }
    }

    /// <summary>
    /// Unregisters first, so native routing never calls a released delegate.
    /// </summary>
    unsafe protected void InternalDispose()
    {
      if ( m_registrator != null )
      {
        m_registrator->Release();
        m_registrator = null;
      }
      if ( m_nativeCallbacks != null )
      {
        // Freed with the same size it was allocated with.
        Module1.delete( m_nativeCallbacks, (uint)sizeof( JsonEventHandlerUnmanaged ) );
        m_nativeCallbacks = null;
      }
      // The delegate handle is freed last, after native code can no longer reach it.
      if ( m_gch.IsAllocated ) m_gch.Free();
    }
  }

  public partial class StringEventHandlerConnector
  {
    unsafe public StringEventHandlerConnector( lil.IEventRouting* routing, string eventId, StringEventHandler handler )
    {
      m_managedCallbacks = new StringEventHandlerManaged( handler );
      m_nativeCallbacks = (StringEventHandlerUnmanaged*)Module1.@new( (uint)sizeof( StringEventHandlerUnmanaged ) );
      StringEventDelegate onEvent = new StringEventDelegate( m_managedCallbacks.OnStringEvent );
      m_gch = GCHandle.Alloc( onEvent );
      m_nativeCallbacks->m_onStringEvent = Marshal.GetFunctionPointerForDelegate( onEvent );
      fixed ( char* id = eventId )
      {
        // Same steps as the JSON connector, with the string callback slot.
        m_registrator = routing->RegisterStringEventHandler( id, m_nativeCallbacks );
      }
    }

    unsafe protected void InternalDispose()
    {
      // Same release order as the JSON connector: registration first, then table, then delegate
      // handle.
      if ( m_registrator != null )
      {
        m_registrator->Release();
        m_registrator = null;
      }
      if ( m_nativeCallbacks != null )
      {
        Module1.delete( m_nativeCallbacks, (uint)sizeof( StringEventHandlerUnmanaged ) );
        m_nativeCallbacks = null;
      }
      if ( m_gch.IsAllocated ) m_gch.Free();
    }
  }

  public partial class BinEventHandlerConnector
  {
    unsafe public BinEventHandlerConnector( lil.IEventRouting* routing, string eventId, BinEventHandler handler )
    {
      m_managedCallbacks = new BinEventHandlerManaged( handler );
      m_nativeCallbacks = (BinEventHandlerUnmanaged*)Module1.@new( (uint)sizeof( BinEventHandlerUnmanaged ) );
      BinEventDelegate onEvent = new BinEventDelegate( m_managedCallbacks.OnBinEvent );
      m_gch = GCHandle.Alloc( onEvent );
      m_nativeCallbacks->m_onBinEvent = Marshal.GetFunctionPointerForDelegate( onEvent );
      fixed ( char* id = eventId )
      {
        // Same steps again, for binary events.
        m_registrator = routing->RegisterBinEventHandler( id, m_nativeCallbacks );
      }
    }

    unsafe protected void InternalDispose()
    {
      // Same release order: registration, table, delegate handle.
      if ( m_registrator != null )
      {
        m_registrator->Release();
        m_registrator = null;
      }
      if ( m_nativeCallbacks != null )
      {
        Module1.delete( m_nativeCallbacks, (uint)sizeof( BinEventHandlerUnmanaged ) );
        m_nativeCallbacks = null;
      }
      if ( m_gch.IsAllocated ) m_gch.Free();
    }
  }

  // No request handler is registered anywhere, so these hold no native part to release.
  public partial class JsonRequestHandlerConnector
  {
    protected void InternalDispose()
    {
      // Frees only the delegate handle.
      if ( m_gch.IsAllocated ) m_gch.Free();
    }
  }

  public partial class StringRequestHandlerConnector
  {
    protected void InternalDispose()
    {
      if ( m_gch.IsAllocated ) m_gch.Free();
    }
  }

  public partial class BinRequestHandlerConnector
  {
    protected void InternalDispose()
    {
      if ( m_gch.IsAllocated ) m_gch.Free();
    }
  }
}
