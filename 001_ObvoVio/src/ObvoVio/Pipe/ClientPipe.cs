/*
 * Opens the client end of a named pipe on top of BasicPipe and carries message text to event
 * handlers through PipeEventArgs. The constructor creates an asynchronous two-way stream and
 * passes it to the base class through SetPipeStream. Connect must be called next: it waits up to a
 * timeout for the server and, once connected, starts the base class's read loop on a worker task.
 */
using System;
using System.IO.Pipes;
using System.Security.Principal;

namespace ObvoVio.Pipe
{
  #region PipeEventArgs
  public class PipeEventArgs : EventArgs
  {
    public string Message = "";
    // Constructor
    public PipeEventArgs(string message = "")
    {
      Message = message;
    }
  };
  #endregion // PipeEventArgs

  public class ClientPipe : BasicPipe
  {
    private readonly NamedPipeClientStream ClientPipeStream;
    private bool disposed;

    /// <summary>
    /// A server name of "." means the local machine. If creating the stream throws,
    /// ClientPipeStream stays null and Connect later returns false through its null check.
    /// </summary>
    public ClientPipe(string pipeName, string serverName = ".")
      : base("Client")
    {
      PipeName = pipeName;

      try
      {
        ClientPipeStream =
          new NamedPipeClientStream(serverName, pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);

        SetPipeStream(ClientPipeStream);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Runs the blocking connect on a worker task and waits on it with the base class's
    /// cancellation token. A timeout is swallowed. The method returns true only when the stream is
    /// connected and the read-loop task was started without throwing.
    /// </summary>
    public bool Connect(int TimeOutMs = 2000)
    {
      bool Ret = false;
      try
      {
        System.Threading.Tasks.Task.Run(() =>
        {
          try
          {
            ClientPipeStream.Connect(TimeOutMs);
          }
          catch (TimeoutException)
          {
          }
        }).Wait(CancelSource.Token);
      }
      catch (Exception)
      {
      }

      if (ClientPipeStream != null && ClientPipeStream.IsConnected)
      {
        Ret = true;

        try
        {
          System.Threading.Tasks.Task.Run(() =>
          {
            ReadFromPipeAsync();
          }, CancelSource.Token);
        }
        catch (Exception)
        {
          Ret = false;
        }
      }

      return Ret;
    }

    public override void Close()
    {
      base.Close();
    }

    /// <summary>
    /// The disposed flag makes repeat calls no-ops. The stream is disposed only when disposing is
    /// true, and the base class is still called exactly once.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposed)
      {
        return;
      }

      if (disposing)
      {
        if (ClientPipeStream != null)
        {
          ClientPipeStream.Dispose();
        }
      }

      disposed = true;
      base.Dispose(disposing);
    }

  }
}
