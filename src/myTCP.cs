using System;
using System.Net.Sockets;
using System.Windows.Forms;

class myTCP
{
    /// <summary>
    /// Completion callback for a connect; the AsyncState must be the Socket itself. EndConnect
    /// completes the attempt, and a SocketException is shown in a message box rather than rethrown.
    /// </summary>
    public static void ConnectCB(IAsyncResult iar)
    {
        SocketException se = null;
        Socket s = (Socket)iar.AsyncState;
        try
        {
            s.EndConnect(iar);
        }
        catch (SocketException err)
        {
            se = err;
            // 接続失敗
            MessageBox.Show(se.Message, "ConnectCB", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }

    /// <summary>
    /// Completes a disconnect and then closes the socket in the finally block, so it is closed
    /// whether EndDisconnect succeeds or throws. An ObjectDisposedException from an already
    /// disposed socket is swallowed.
    /// </summary>
    public static void DisconnectCB(IAsyncResult iar)
    {
        Socket s = (Socket)iar.AsyncState;
        SocketException se = null;
        try
        {
            s.EndDisconnect(iar);
        }
        catch (SocketException err)
        {
            se = err;
            MessageBox.Show(se.Message, "DisconnectCB", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        catch (ObjectDisposedException) { }
        finally
        {
            s.Close();
        }
    }

    public static void SendCB(IAsyncResult iar)
    {
        Socket s = (Socket)iar.AsyncState;
        try
        {
            // The byte count EndSend returns is not used here.
            s.EndSend(iar);
        }
        catch (SocketException se)
        {
            MessageBox.Show(se.Message, "SendCB", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
}
/// <summary>
/// Bundles a socket with a byte buffer so both can be passed as one AsyncState object.
/// </summary>
class StateObject
{
    private int _bufSize;
    private Socket _workSocket;
    private byte[] _message;

    public int bufSize
    {
        get
        {
            return _bufSize;
        }
        set
        {
            _bufSize = value;
        }
    }

    public Socket workSocket
    {
        get
        {
            return _workSocket;
        }
        set
        {
            _workSocket = value;
        }
    }

    public byte[] message
    {
        get
        {
            return _message;
        }
        set
        {
            _message = value;
        }
    }

    public StateObject(Socket sock, int bufsize)
    {
        workSocket = sock;
        bufSize = bufsize;
        // The buffer is sized once here; later changes to bufSize do not resize message.
        message = new byte[bufsize];
    }
}
