/*
 * Bridges native event and request routing to managed delegates. Each *Managed class holds one
 * delegate, and the three event classes add an unsafe On...Event method that turns native
 * wide-char pointers and buffers into managed values before invoking it. Each connector holds that
 * managed object, a native callback block, a GCHandle and a native reference-counted pointer.
 * EventRouting keeps registered handler objects in a dictionary keyed by request id and disposes
 * each one as it is removed. RoutingParameters and ConstJsonValue wrap native pointers handed to a
 * callback so the delegate receives managed objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace lilNET
{
  public class RoutingParameters : IRoutingParameters
  {
    /// <summary>
    /// Stored exactly as passed in; RoutingParameters has no Dispose or finalizer, so it never
    /// releases the native object it points at.
    /// </summary>
    unsafe protected lil.IRoutingParameters* m_params;

    unsafe public RoutingParameters( lil.IRoutingParameters* @params )
    {
      m_params = @params; 
    }

    public virtual int GetInterfaceVersion( ) { return 1; }
  }

  public partial class EventRouting : IEventRouting, IDisposable
  {
    unsafe protected lil.IEventRouting* m_impl;
    /// <summary>
    /// Maps each request id to the handler object registered for it; values are typed object, and
    /// UnregisterHandler disposes any that implement IDisposable.
    /// </summary>
    protected Dictionary<string, object> m_registrations;

    public virtual int GetInterfaceVersion( ) { return 1; }

    /// <summary>
    /// An unknown requestId is a no-op, so a second call for the same id does nothing. The entry
    /// leaves m_registrations before Dispose runs, so a handler whose Dispose throws is already
    /// unregistered.
    /// </summary>
    public virtual void UnregisterHandler( string requestId )
    {
      if ( m_registrations.ContainsKey( requestId ) )
      {
        object handler = m_registrations[requestId];
        m_registrations.Remove( requestId );
        IDisposable d = handler as IDisposable;
        if ( d != null )
        {
          d.Dispose();
        }
      }
    }

    /// <summary>
    /// Both branches call UnregisterAll, so registered handlers are released whether the object is
    /// disposed explicitly or finalized; Dispose() then suppresses the finalizer so this does not
    /// run twice.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if ( disposing )
      {
        UnregisterAll();
        return;
      }
      UnregisterAll();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~EventRouting()
    {
      Dispose( false );
    }
  };

  // JSON
  public class JsonRequestHandlerManaged
  {
    public JsonRequestHandler m_handler = null;
    public JsonRequestHandlerManaged( JsonRequestHandler handler )
    {
      m_handler = handler;
    }
  }

  // String
  public class StringRequestHandlerManaged
  {
    public StringRequestHandler m_handler = null;
    public StringRequestHandlerManaged(StringRequestHandler handler)
    {
      m_handler = handler;
    }
  }

  // Bin
  public class BinRequestHandlerManaged
  {
    public BinRequestHandler m_handler = null;
    public BinRequestHandlerManaged( BinRequestHandler handler )
    {
      m_handler = handler;
    }
  }

  // JSON
  public class JsonEventHandlerManaged
  {
    public JsonEventHandler m_handler = null;
    public JsonEventHandlerManaged(JsonEventHandler handler)
    {
      m_handler = handler;
    }

    unsafe public void OnJsonEvent(char* requestId, lil.IJsonValue * @params, lil.IRoutingParameters* routingParams)
    {
      // Any exception thrown by the handler is caught and discarded, so none propagates back into
      // the native caller; a null m_handler makes the call a no-op.
      try
      {
        if(m_handler != null)
        {
          m_handler( Marshal.PtrToStringUni((IntPtr)requestId), new ConstJsonValue(@params), new RoutingParameters(routingParams) );
        }
      }
      catch(Exception ex) { }
    }
  }

  // String
  public class StringEventHandlerManaged
  {
    public StringEventHandler m_handler = null;
    public StringEventHandlerManaged(StringEventHandler handler)
    {
      m_handler = handler;
    }

    unsafe public void OnStringEvent(char* eventId, char* @params, lil.IRoutingParameters* routingParams)
    {
      try
      {
        if(m_handler != null)
        {
          m_handler( Marshal.PtrToStringUni((IntPtr)eventId), Marshal.PtrToStringUni((IntPtr)@params), new RoutingParameters(routingParams) );
        }
      }
      catch(Exception ex) { }
    }
  }

  // Bin
  public class BinEventHandlerManaged
  {
    public BinEventHandler m_handler = null;
    public BinEventHandlerManaged(BinEventHandler handler)
    {
      m_handler = handler;
    }

    /// <summary>
    /// The handler receives a managed copy rather than the native pointer: dataSize 3 yields a new
    /// 3-element array holding data[0] to data[2], and dataSize 0 yields an empty array.
    /// </summary>
    unsafe public void OnBinEvent(char* eventId, byte* data, UInt32 dataSize, lil.IRoutingParameters* routingParams)
    {
      try
      {
        if(m_handler != null)
        {
          byte[] arr = new byte[ dataSize ];
          // i is an int and dataSize a UInt32, so both are widened to long for the comparison.
          for ( int i = 0; i < dataSize; ++i )
          {
            arr[i] = data[i];
          }

          m_handler( Marshal.PtrToStringUni((IntPtr)eventId), arr, new RoutingParameters(routingParams) );
        }
      }
      catch(Exception ex) { }
    }
  }


  public partial class JsonRequestHandlerConnector : IDisposable
  {
    public JsonRequestHandlerManaged m_managedCallbacks;
    unsafe public JsonRequestHandlerUnmanaged* m_nativeCallbacks;

    // These need to be stored in this object to avoid garbage collection of delegates
    public System.Runtime.InteropServices.GCHandle m_gch;

    unsafe public lil.IRefCountedObject* m_registrator;

    /// <summary>
    /// Both branches call InternalDispose, so explicit disposal and finalization perform the same
    /// cleanup; the same holds for the five connectors below.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        InternalDispose();
        return ;
      }
      InternalDispose();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Runs only if Dispose was never called, since Dispose() suppresses finalization.
    /// </summary>
    ~JsonRequestHandlerConnector()
    {
      Dispose( false );
    }
  }

  public partial class StringRequestHandlerConnector : IDisposable
  {
    public StringRequestHandlerManaged m_managedCallbacks;
    unsafe public StringRequestHandlerUnmanaged* m_nativeCallbacks;

    // These need to be stored in this object to avoid garbage collection of delegates
    public System.Runtime.InteropServices.GCHandle m_gch;

    unsafe public lil.IRefCountedObject* m_registrator;

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        InternalDispose();
        return;
      }
      InternalDispose();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~StringRequestHandlerConnector()
    {
      Dispose( false );
    }
  }

  public partial class BinRequestHandlerConnector : IDisposable
  {
    public BinRequestHandlerManaged m_managedCallbacks;
    unsafe public BinRequestHandlerUnmanaged* m_nativeCallbacks;

    // These need to be stored in this object to avoid garbage collection of delegates
    public System.Runtime.InteropServices.GCHandle m_gch;

    unsafe public lil.IRefCountedObject* m_registrator;

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        InternalDispose();
        return ;
      }
      InternalDispose();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~BinRequestHandlerConnector()
    {
      Dispose( false );
    }
  }

  public partial class JsonEventHandlerConnector : IDisposable
  {
    public JsonEventHandlerManaged m_managedCallbacks;
    unsafe public JsonEventHandlerUnmanaged* m_nativeCallbacks;

    // These need to be stored in this object to avoid garbage collection of delegates
    public System.Runtime.InteropServices.GCHandle m_gch;

    unsafe public lil.IRefCountedObject* m_registrator;

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        InternalDispose();
        return;
      }
      InternalDispose();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~JsonEventHandlerConnector()
    {
      Dispose( false );
    }
  }

  public partial class StringEventHandlerConnector : IDisposable
  {
    public StringEventHandlerManaged m_managedCallbacks;
    unsafe public StringEventHandlerUnmanaged* m_nativeCallbacks;

    // These need to be stored in this object to avoid garbage collection of delegates
    public System.Runtime.InteropServices.GCHandle m_gch;

    unsafe public lil.IRefCountedObject* m_registrator;

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        InternalDispose();
        return ;
      }
      InternalDispose();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~StringEventHandlerConnector()
    {
      Dispose( false );
    }
  }

  public partial class BinEventHandlerConnector : IDisposable
  {
    public BinEventHandlerManaged m_managedCallbacks;
    unsafe public BinEventHandlerUnmanaged* m_nativeCallbacks;

    // These need to be stored in this object to avoid garbage collection of delegates
    public System.Runtime.InteropServices.GCHandle m_gch;

    unsafe public lil.IRefCountedObject* m_registrator;

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        InternalDispose();
        return;
      }
      InternalDispose();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~BinEventHandlerConnector()
    {
      Dispose( false );
    }
  }
}
