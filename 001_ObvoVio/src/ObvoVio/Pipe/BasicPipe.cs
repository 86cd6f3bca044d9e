/*
 * Runs a background read loop over a pipe stream supplied by a derived class. Each completed read
 * is decoded as one UTF-8 text message and answered with an acknowledgement. Messages that arrive
 * between a group-start and a group-end marker are collected in a shared list. The group-end
 * marker sets a manual-reset event, and ReadMessages waits on that event before copying the list
 * out. The derived class must call SetPipeStream before starting ReadFromPipeAsync or writing, and
 * whenever the loop stops it reports why through PipeClosedEvent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Pipes;

namespace ObvoVio.Pipe
{
  public class BasicPipe : IDisposable
  {
    // PipeClosedEvent is raised when the pipe connection is broken (explicitly closed by remote pipe, or otherwise)
    public event EventHandler<PipeEventArgs> PipeClosedEvent;

    /// <summary>
    /// Joined with PipeName by FullPipeName, so a role "Server" and name "Log" give "Server-Log".
    /// </summary>
    protected string Role;
    /// <summary>
    /// Shared by writes, the read loop and ReadMessages; Close cancels it so a pending ReadAsync
    /// stops.
    /// </summary>
    protected CancellationTokenSource CancelSource = new CancellationTokenSource();

    protected string PipeName;
    protected string FullPipeName { get { return Role + "-" + PipeName; } }

    private PipeStream _PipeStream;

    /// <summary>
    /// Set when a group-end marker arrives; while it stays set, plain messages are not added to
    /// MessageGroup, until ReadMessages resets it.
    /// </summary>
    private readonly ManualResetEvent MessageGroupReceivedEvent = new ManualResetEvent(false);
    /// <summary>
    /// Filled by the read loop and copied out by ReadMessages on another thread once the group-end
    /// marker has set the event; both lock it.
    /// </summary>
    private readonly List<string> MessageGroup = new List<string>();
    private int MessageGroupCount = 0;



    protected BasicPipe(string role)
    {
      Role = role;
    }

    protected void SetPipeStream(PipeStream p)
    {
      _PipeStream = p;
    }

    public void WriteStringAsync(string str)
    {
      // Empty strings are sent as <null>; the receiving side maps it back
      if (string.IsNullOrWhiteSpace(str))
        str = "<null>";

      var buf = Encoding.UTF8.GetBytes(str);
      // Blocks until the write completes, so each call goes out as its own write, matching the
      // reader treating one read as one message.
      _PipeStream.WriteAsync(buf, 0, buf.Length, CancelSource.Token).Wait();
    }





    /// <summary>
    /// Started by the derived class and not awaitable; its only result is the reason string passed
    /// to PipeClosedEvent when the loop exits.
    /// </summary>
    protected async void ReadFromPipeAsync()
    {
      // Read from other side of pipe Forever in a thread.
      string reason = "";
      try
      {
        // Every ReadAsync result is handled as one whole message, so a single read yields at most
        // 1,048,576 bytes.
        int MaxLen = (1024 * 1024);
        byte[] ReadBuffer = new byte[MaxLen];

        int bytesread = 0;

        reason = "";
        int loopcount = -1;
        while (true)
        {
          if (_PipeStream == null) { reason = "No PipeStream"; break; }
          if (!_PipeStream.IsConnected) { reason = "No Connection"; break; }
          if (CancelSource == null) { reason = "No CancelSource"; break; }

          bytesread = 0;
          bytesread = await _PipeStream.ReadAsync(ReadBuffer, 0, MaxLen, CancelSource.Token);

          if (bytesread == 0)
          {
            // The only condition in which 0 will be returned is if the remote pipe is closed.  If a read is started on a pipe, then the remote pipe close the local ReadAsync will return 0 (i.e. no exception in raised in ReadAsync).
            // There is a problem, however, if the remote pipe is closed while this side is NOT doing a ReadAsync.  When the ReadAsync is called, it will raise an exception.
            if (CancelSource.Token.IsCancellationRequested)
              reason = "Asynch Read Cancelled";
            else reason = "Remote Pipe Closed";
            break;
          }

          var str = "";
          str = Encoding.UTF8.GetString(ReadBuffer, 0, bytesread);

          // A close request counts only in a short read (under 30 characters) that begins with the
          // marker; it is neither acknowledged nor passed on.
          if (str.Length < 30 && str.IndexOf("<CloseApp>") == 0)
          {
            reason = "<CloseApp>"; // This triggers any listeners on this pipe to close this app
            break;
          }

          if (ProcessReceivedMessage(str) == false)
          {
            reason = "Error processing received message";
            break;
          }

          loopcount++;
        }

      }
      catch (Exception) { reason = "Exception"; }

      // We made it out of the loop because of an error.
      // So raise the PipeClosed event - a listener anywhere is equipped to shutdown this app
      try
      {
        // Listeners run on the thread that resumed the read loop; any exception they throw is
        // swallowed.
        PipeClosedEvent?.Invoke(this, new PipeEventArgs(reason));
      }

      catch (Exception) { }


    }

    /// <summary>
    /// Returns false only when an exception escapes, such as a failed acknowledgement write, which
    /// makes the read loop stop.
    /// </summary>
    protected bool ProcessReceivedMessage(string message)
    {
      try
      {
        // Message Groups:
        // If the other side needs to send a large number of messages, it encapsulates them into a message group (a list of messages - like Display Console messages)
        // A <MessageGroupStart> message, followed by the count of messages in the group, signals the beginning of a message group.
        // Then each message is sent on its own.
        // At the end of the batch a <MessageGroupEnd> message signals the end of the group.
        // As each messages is received, an ACK is sent.

        if (message.Length < "<MessageGroupStart>".Length + 50 && message.IndexOf("<MessageGroupStart>") == 0)
        {
          // The text after the marker is parsed as the count, so "<MessageGroupStart>12" gives 12
          // and unparseable text gives 99999.
          try { MessageGroupCount = Convert.ToInt32(message.Substring("<MessageGroupStart>".Length)); }
          catch { MessageGroupCount = 99999; }
          // Clearing and resetting here means a new group replaces one that ReadMessages has not
          // collected yet. The lock keeps ReadMessages from copying the list meanwhile.
          lock (MessageGroup)
          {
            MessageGroup.Clear();
            MessageGroupReceivedEvent.Reset();
          }
          WriteStringAsync("<Ack><MessageGroupStart>");
        }
        else if (message.Length < "<MessageGroupEnd>".Length + 50 && message.IndexOf("<MessageGroupEnd>") == 0)
        {
          int IdInEnd;
          try { IdInEnd = Convert.ToInt32(message.Substring("<MessageGroupEnd>".Length)); }
          catch { IdInEnd = 0; }

          WriteStringAsync("<Ack><MessageGroupEnd>");
          MessageGroupReceivedEvent.Set();
        }
        else
        {
          // WaitOne(0) tests the event without blocking, so messages after a group end and before
          // ReadMessages runs are dropped but still acknowledged.
          if (!MessageGroupReceivedEvent.WaitOne(0))
          {
            {
              if (message.Equals("<null>"))
                message = "";
              lock (MessageGroup)
                MessageGroup.Add(message);
            }
          }
          // The acknowledged index is the position of the message just stored, for example 0 for a
          // group's first message.
          WriteStringAsync("<Ack>" + (MessageGroup.Count - 1).ToString()); // Tell other side to expect response
        }
        return true;
      }
      catch (Exception) { }
      return false;

    }

    


    /// <summary>
    /// The wait runs on a pool thread and returns false on timeout; the token only stops the task
    /// before it starts, in which case t.Result throws and false is returned.
    /// </summary>
    protected static bool WaitForEvent(ManualResetEvent _event, int TimeOutMs, CancellationToken token)
    {
      var result = false;
      try
      {
        var t = Task.Run(() => { return _event.WaitOne(TimeOutMs); }, token);
        result = t.Result;
      }
      catch (Exception) { }
      return result;
    }

    /// <summary>
    /// Blocks until a group completes or the timeout passes, then appends the group to Messages
    /// without clearing what the list already held.
    /// </summary>
    public bool ReadMessages(ref List<string> Messages, int TimeOutMs = 300000 /* 5 minutes*/)
    {
      // Book reference: Albahari: Threading In C#, 11.1.4: Synchronization
      // The .Wait approach is easy, but won't let you check IsCancellationRequested or abort if the task is a long one. Also, if an exception is thrown within the task (including an OperationCanceledException), it gets wrapped in an AggregateException. You can eliminate this inconvenience by waiting on any asynchronous programming model (APM) wait handle:
      //    handle.WaitOne();

      try
      {
        if (_PipeStream == null) return false;
        if (!_PipeStream.IsConnected) return false;

        if (!WaitForEvent(MessageGroupReceivedEvent, TimeOutMs, CancelSource.Token))
          return false;

        lock (MessageGroup)
        {
          for (int loop = 0; loop < MessageGroup.Count; loop++)
            Messages.Add(MessageGroup[loop]);

          // Resetting lets messages of the next group be stored again.
          MessageGroupReceivedEvent.Reset();
        }

        return true;
      }
      catch (Exception) { }
      return false;
    }


    /// <summary>
    /// Cancelling comes before Dispose, because Dispose disposes the token source that Cancel
    /// needs.
    /// </summary>
    public virtual void Close()
    {
      try
      {
        // Detach listeners so closing the pipe ourselves does not raise PipeClosedEvent
        PipeClosedEvent = null;
        CancelSource?.Cancel();
        _PipeStream?.Close();
        Dispose();
      }
      catch (Exception) { }
    }


    // Implement IDisposable.
    private bool disposed;
    public void Dispose()
    {
      Dispose(true);

      // Take yourself off the Finalization queue 
      // to prevent finalization code for this object
      // from executing a second time.
      GC.SuppressFinalize(this);
    }


    /// <summary>
    /// After this runs, WriteStringAsync fails because the token source is disposed, and
    /// ReadMessages returns false.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // Check to see if Dispose has already been called.
      if (!disposed)
      {
        // If disposing equals true, dispose all managed
        // and unmanaged resources.
        if (disposing)
        {
          // Dispose managed resources.
          CancelSource?.Dispose();
          MessageGroupReceivedEvent?.Dispose();
        }

        // Call the appropriate methods to clean up
        // unmanaged resources here.
        // If disposing is false,
        // only the following code is executed.

        // THERE ARE NONE HERE

        // Note disposing has been done.
        disposed = true;

      }
    }
  }
}
