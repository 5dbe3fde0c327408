/*
 * Holds managed helpers for handing strings to native code: context nodes that each own one native
 * buffer and free it on Dispose or finalization, and marshal_context, which disposes every
 * IDisposable node in its list when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace msclr.interop
{
  internal class context_node_base
  {
    public static bool _Needs_Context = true;
  }

  internal class marshal_context : IDisposable
  {
    internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

    /// <summary>
    /// Disposes nodes front to back in list order; marshal_context has no finalizer, so without an
    /// explicit Dispose the nodes are left to their own finalizers.
    /// </summary>
    private void CleanUp()
    {
      foreach ( object node in _clean_up_list )
      {
        IDisposable disposable = node as IDisposable;
        if ( disposable != null )
        {
          disposable.Dispose();
        }
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      if ( disposing )
      {
        CleanUp();
      }
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }
  }

  internal class context_node_ansi : context_node_base, IDisposable
  {
    private unsafe sbyte* _ptr;

    private unsafe void FreeBuffer()
    {
      Module1.bio( _ptr );
    }

    protected virtual void Dispose(bool disposing)
    {
      if ( disposing )
      {
        FreeBuffer();
        return;
      }
      FreeBuffer();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~context_node_ansi()
    {
      Dispose( false );
    }
  }

  internal class context_node_unicode : context_node_base, IDisposable
  {
    private IntPtr _ip;

    /// <summary>
    /// StringToHGlobalUni copies _from_object as null-terminated UTF-16 into unmanaged memory and
    /// the pointer is written through _to_object; a null string yields IntPtr.Zero, so *_to_object
    /// becomes null and FreeString skips the free.
    /// </summary>
    public unsafe context_node_unicode(char** _to_object, string _from_object)
    {
      _ip = Marshal.StringToHGlobalUni( _from_object );
      *_to_object = (char*)_ip.ToPointer();
    }

    private void FreeString()
    {
      if ( _ip != IntPtr.Zero )
      {
        Marshal.FreeHGlobal( _ip );
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      if ( disposing )
      {
        FreeString();
        return;
      }
      FreeString();
    }

    public void Dispose()
    {
      Dispose( true );
      System.GC.SuppressFinalize( this );
    }

    ~context_node_unicode()
    {
      Dispose( false );
    }
  }
}
